// Stand-in for the absent host framework: the host's object selection control.
using System.Windows.Forms;

namespace SoftwareHouse.CrossFire.Client.ClientComponentsFramework.ControlLibrary
{
    public class SelectionControl : UserControl
    {
        public delegate void ValueChangedDelegate();

        public event ValueChangedDelegate OnValueChanged;

        /// <summary>
        /// The selected object's key; a key with ObjectID 0 names only the class to choose from.
        /// </summary>
        public object Value { get; set; }

        public object ClientComp { get; set; }
        public bool DisableNewOption { get; set; }
        public bool EnableGroupToolbar { get; set; }
        public bool GlobalOnlyOverride { get; set; }
        public bool GroupsEnabled { get; set; }
        public string GroupWhereClause { get; set; }
        public int ObjectCountThreshold { get; set; }
        public bool ObjectsEnabled { get; set; }
        public bool ReadOnly { get; set; }
        public object SelectionColumns { get; set; }
        public object StaticDisplayList { get; set; }
        public string[] ValidPropertyList { get; set; }
    }
}
