// Stand-in for the absent host framework: the host's object selection control. It lists the
// stored objects of the class its Value names.
using System;
using System.Linq;
using System.Windows.Forms;
using SoftwareHouse.CrossFire.Common.ClientInterfaceLayer;
using SoftwareHouse.CrossFire.Common.Core;
using SoftwareHouse.CrossFire.Common.DataServiceLayer;

namespace SoftwareHouse.CrossFire.Client.ClientComponentsFramework.ControlLibrary
{
    public class SelectionControl : UserControl
    {
        private readonly ComboBox objectsComboBox = new ComboBox { Dock = DockStyle.Fill, DisplayMember = "Name" };
        private object value;
        private bool filling;

        public SelectionControl()
        {
            Controls.Add(objectsComboBox);
            objectsComboBox.DropDown += (sender, e) => FillObjects();
            objectsComboBox.SelectedIndexChanged += ObjectsComboBox_SelectedIndexChanged;
        }

        public delegate void ValueChangedDelegate();

        public event ValueChangedDelegate OnValueChanged;

        /// <summary>
        /// The selected object's key; a key of ObjectID 0 names only the class to choose from.
        /// Setting it lists that class's stored objects.
        /// </summary>
        public object Value
        {
            get
            {
                return value;
            }
            set
            {
                this.value = value;
                FillObjects();
            }
        }

        public override string Text
        {
            get { return objectsComboBox.Text; }
            set { objectsComboBox.Text = value; }
        }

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

        private void FillObjects()
        {
            var key = value as ObjectKey;
            if (key == null)
            {
                return;
            }
            filling = true;
            string text = Text;
            objectsComboBox.Items.Clear();
            var found = (DataServiceCollection)ClientServerConnection.Instance.FindCollection(key.ClassType, null);
            objectsComboBox.Items.AddRange(found.ToArray<object>());
            Text = text;
            filling = false;
        }

        private void ObjectsComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            var chosen = objectsComboBox.SelectedItem as DataServiceObject;
            if (filling || chosen == null)
            {
                return;
            }
            value = chosen.ObjectKey;
            Text = objectsComboBox.GetItemText(chosen);
            if (OnValueChanged != null)
            {
                OnValueChanged();
            }
        }
    }
}
