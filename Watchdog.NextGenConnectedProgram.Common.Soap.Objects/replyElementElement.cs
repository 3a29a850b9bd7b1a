namespace Watchdog.NextGenConnectedProgram.Common.Soap.Objects {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class replyElementElement {
        
        private int startTimeField;
        
        private int endTimeField;
        
        private bool recordAudioField;
        
        private string recordingTypeField;
        
        private int dayOfWeekField;
        
        private int beforeThresholdField;
        
        private int afterThresholdField;
        
        private string streamQualityField;
        
        private int fpsField;
        
        public int startTime {
            get {
                return this.startTimeField;
            }
            set {
                this.startTimeField = value;
            }
        }
        
        public int endTime {
            get {
                return this.endTimeField;
            }
            set {
                this.endTimeField = value;
            }
        }
        
        public bool recordAudio {
            get {
                return this.recordAudioField;
            }
            set {
                this.recordAudioField = value;
            }
        }
        
        public string recordingType {
            get {
                return this.recordingTypeField;
            }
            set {
                this.recordingTypeField = value;
            }
        }
        
        public int dayOfWeek {
            get {
                return this.dayOfWeekField;
            }
            set {
                this.dayOfWeekField = value;
            }
        }
        
        public int beforeThreshold {
            get {
                return this.beforeThresholdField;
            }
            set {
                this.beforeThresholdField = value;
            }
        }
        
        public int afterThreshold {
            get {
                return this.afterThresholdField;
            }
            set {
                this.afterThresholdField = value;
            }
        }
        
        public string streamQuality {
            get {
                return this.streamQualityField;
            }
            set {
                this.streamQualityField = value;
            }
        }
        
        public int fps {
            get {
                return this.fpsField;
            }
            set {
                this.fpsField = value;
            }
        }
    }
}
