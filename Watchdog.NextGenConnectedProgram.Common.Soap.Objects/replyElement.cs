namespace Watchdog.NextGenConnectedProgram.Common.Soap.Objects {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class replyElement {
        
        private string idField;
        
        private string parentIdField;
        
        private string nameField;
        
        private string urlField;
        
        private string typeIdField;
        
        private string macField;
        
        private string physicalIdField;
        
        private bool manuallyAddedField;
        
        private string modelField;
        
        private string groupIdField;
        
        private string groupNameField;
        
        private string statusFlagsField;
        
        private string vendorField;
        
        private object userDefinedGroupNameField;
        
        private bool scheduleEnabledField;
        
        private bool licenseUsedField;
        
        private string motionTypeField;
        
        private string motionMaskField;
        
        private replyElementElement[] scheduleTasksField;
        
        private bool audioEnabledField;
        
        private string secondaryStreamQualityField;
        
        private bool controlEnabledField;

        private string dewarpingParamsField;
        
        private int minArchiveDaysField;
        
        private int maxArchiveDaysField;
        
        private string preferredServerIdField;
        
        private string failoverPriorityField;
        
        private string backupTypeField;
        
        private string statusField;

        private replyElementElement1[] addParamsField;
        
        public string id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        public string parentId {
            get {
                return this.parentIdField;
            }
            set {
                this.parentIdField = value;
            }
        }
        
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        public string url {
            get {
                return this.urlField;
            }
            set {
                this.urlField = value;
            }
        }
        
        public string typeId {
            get {
                return this.typeIdField;
            }
            set {
                this.typeIdField = value;
            }
        }
        
        public string mac {
            get {
                return this.macField;
            }
            set {
                this.macField = value;
            }
        }
        
        public string physicalId {
            get {
                return this.physicalIdField;
            }
            set {
                this.physicalIdField = value;
            }
        }
        
        public bool manuallyAdded {
            get {
                return this.manuallyAddedField;
            }
            set {
                this.manuallyAddedField = value;
            }
        }
        
        public string model {
            get {
                return this.modelField;
            }
            set {
                this.modelField = value;
            }
        }
        
        public string groupId {
            get {
                return this.groupIdField;
            }
            set {
                this.groupIdField = value;
            }
        }
        
        public string groupName {
            get {
                return this.groupNameField;
            }
            set {
                this.groupNameField = value;
            }
        }
        
        public string statusFlags {
            get {
                return this.statusFlagsField;
            }
            set {
                this.statusFlagsField = value;
            }
        }
        
        public string vendor {
            get {
                return this.vendorField;
            }
            set {
                this.vendorField = value;
            }
        }
        
        public object userDefinedGroupName {
            get {
                return this.userDefinedGroupNameField;
            }
            set {
                this.userDefinedGroupNameField = value;
            }
        }
        
        public bool scheduleEnabled {
            get {
                return this.scheduleEnabledField;
            }
            set {
                this.scheduleEnabledField = value;
            }
        }
        
        public bool licenseUsed {
            get {
                return this.licenseUsedField;
            }
            set {
                this.licenseUsedField = value;
            }
        }
        
        public string motionType {
            get {
                return this.motionTypeField;
            }
            set {
                this.motionTypeField = value;
            }
        }
        
        public string motionMask {
            get {
                return this.motionMaskField;
            }
            set {
                this.motionMaskField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("element", IsNullable=false)]
        public replyElementElement[] scheduleTasks {
            get {
                return this.scheduleTasksField;
            }
            set {
                this.scheduleTasksField = value;
            }
        }
        
        public bool audioEnabled {
            get {
                return this.audioEnabledField;
            }
            set {
                this.audioEnabledField = value;
            }
        }
        
        public string secondaryStreamQuality {
            get {
                return this.secondaryStreamQualityField;
            }
            set {
                this.secondaryStreamQualityField = value;
            }
        }
        
        public bool controlEnabled {
            get {
                return this.controlEnabledField;
            }
            set {
                this.controlEnabledField = value;
            }
        }
        
        public string dewarpingParams {
            get {
                return this.dewarpingParamsField;
            }
            set {
                this.dewarpingParamsField = value;
            }
        }
        
        public int minArchiveDays {
            get {
                return this.minArchiveDaysField;
            }
            set {
                this.minArchiveDaysField = value;
            }
        }
        
        public int maxArchiveDays {
            get {
                return this.maxArchiveDaysField;
            }
            set {
                this.maxArchiveDaysField = value;
            }
        }
        
        public string preferredServerId {
            get {
                return this.preferredServerIdField;
            }
            set {
                this.preferredServerIdField = value;
            }
        }
        
        public string failoverPriority {
            get {
                return this.failoverPriorityField;
            }
            set {
                this.failoverPriorityField = value;
            }
        }
        
        public string backupType {
            get {
                return this.backupTypeField;
            }
            set {
                this.backupTypeField = value;
            }
        }
        
        public string status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("element", IsNullable=false)]
        public replyElementElement1[] addParams {
            get {
                return this.addParamsField;
            }
            set {
                this.addParamsField = value;
            }
        }
    }
}
