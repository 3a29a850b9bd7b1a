namespace Watchdog.NextGenConnectedProgram.Common.Soap.Objects {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class reply {
        
        private replyElement[] elementField;
        
        [System.Xml.Serialization.XmlElementAttribute("element")]
        public replyElement[] element {
            get {
                return this.elementField;
            }
            set {
                this.elementField = value;
            }
        }
    }
}
