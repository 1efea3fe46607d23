/*
 * Describes parts of a project XML document as plain classes that
 * System.Xml.Serialization.XmlSerializer reads and writes by reflection. Each class keeps one
 * private backing field per public property. Properties marked XmlAttribute map to attributes, and
 * the rest map to child elements named after the property and written in declaration order. Nested
 * classes are reached through properties; for example, ProjectBoundProperties holds a
 * ProjectBoundPropertiesBoundPropertyFloatSet, whose BoundPropertyFloatElement carries a decimal
 * Value. The serializer builds each instance with the parameterless constructor and fills it
 * through the setters, so renaming a property changes the XML it matches.
 */
namespace RemoteDesktopManager.MovieMaker {
    /// <summary>
    /// AnonymousType=true marks this as an unnamed schema type, so the serializer emits no xsi:type
    /// name for it, and its element name comes from whatever property holds it.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ProjectExtentsExtentSelector {
        
        /// <summary>
        /// The field is typed as object, so the serializer binds the element's content to no class
        /// in this file; changing it to a concrete type changes what is read.
        /// </summary>
        private object effectsField;
        
        private object transitionsField;
        
        private object boundPropertiesField;
        
        /// <summary>
        /// The array stays null when the wrapper element is absent; an empty wrapper yields an
        /// empty array instead.
        /// </summary>
        private ProjectExtentsExtentSelectorExtentRef[] extentRefsField;
        
        private byte extentIDField;
        
        private byte gapBeforeField;
        
        private bool primaryTrackField;
        
        public object Effects {
            get {
                return this.effectsField;
            }
            set {
                this.effectsField = value;
            }
        }
        
        public object Transitions {
            get {
                return this.transitionsField;
            }
            set {
                this.transitionsField = value;
            }
        }
        
        public object BoundProperties {
            get {
                return this.boundPropertiesField;
            }
            set {
                this.boundPropertiesField = value;
            }
        }
        
        /// <summary>
        /// This serializes as an ExtentRefs wrapper element holding one ExtentRef child per item;
        /// IsNullable=false means a null item is skipped rather than written with xsi:nil.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("ExtentRef", IsNullable=false)]
        public ProjectExtentsExtentSelectorExtentRef[] ExtentRefs {
            get {
                return this.extentRefsField;
            }
            set {
                this.extentRefsField = value;
            }
        }
        
        /// <summary>
        /// As a byte, this accepts only 0 to 255, so an attribute value such as 300 makes
        /// deserialization throw. A missing attribute leaves 0, which cannot be told apart from an
        /// explicit 0.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte extentID {
            get {
                return this.extentIDField;
            }
            set {
                this.extentIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte gapBefore {
            get {
                return this.gapBeforeField;
            }
            set {
                this.gapBeforeField = value;
            }
        }
        
        /// <summary>
        /// This takes XML boolean text ("true", "false", "1" or "0"); a missing attribute reads as
        /// false.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool primaryTrack {
            get {
                return this.primaryTrackField;
            }
            set {
                this.primaryTrackField = value;
            }
        }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ProjectExtentsExtentSelectorExtentRef {
        
        private byte idField;
        
        /// <summary>
        /// The same byte range applies here: one ExtentRef id must fit 0 to 255.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ProjectBoundPlaceholder {
        
        private string placeholderIDField;
        
        private byte extentIDField;
        
        /// <summary>
        /// The string stays null when the attribute is absent, and a null value is not written back
        /// out.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string placeholderID {
            get {
                return this.placeholderIDField;
            }
            set {
                this.placeholderIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte extentID {
            get {
                return this.extentIDField;
            }
            set {
                this.extentIDField = value;
            }
        }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ProjectBoundProperties {
        
        /// <summary>
        /// A single child element; it stays null when the document has no BoundPropertyFloatSet.
        /// </summary>
        private ProjectBoundPropertiesBoundPropertyFloatSet boundPropertyFloatSetField;
        
        private ProjectBoundPropertiesBoundPropertyFloat[] boundPropertyFloatField;
        
        public ProjectBoundPropertiesBoundPropertyFloatSet BoundPropertyFloatSet {
            get {
                return this.boundPropertyFloatSetField;
            }
            set {
                this.boundPropertyFloatSetField = value;
            }
        }
        
        /// <summary>
        /// With XmlElement instead of an array wrapper, each item is written as its own
        /// BoundPropertyFloat element directly under BoundProperties; a null or empty array writes
        /// nothing.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("BoundPropertyFloat")]
        public ProjectBoundPropertiesBoundPropertyFloat[] BoundPropertyFloat {
            get {
                return this.boundPropertyFloatField;
            }
            set {
                this.boundPropertyFloatField = value;
            }
        }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ProjectBoundPropertiesBoundPropertyFloatSet {
        
        private ProjectBoundPropertiesBoundPropertyFloatSetBoundPropertyFloatElement boundPropertyFloatElementField;
        
        private string nameField;
        
        public ProjectBoundPropertiesBoundPropertyFloatSetBoundPropertyFloatElement BoundPropertyFloatElement {
            get {
                return this.boundPropertyFloatElementField;
            }
            set {
                this.boundPropertyFloatElementField = value;
            }
        }
        
        /// <summary>
        /// Name is an attribute here, while the nested value is a child element, so one set is
        /// written as a start tag carrying Name with BoundPropertyFloatElement inside.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ProjectBoundPropertiesBoundPropertyFloatSetBoundPropertyFloatElement {
        
        private decimal valueField;
        
        /// <summary>
        /// The decimal is parsed culture-independently with a period separator, so "0.5" reads as
        /// 0.5 while "0,5" fails; a missing attribute gives 0.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ProjectBoundPropertiesBoundPropertyFloat {
        
        private string nameField;
        
        private decimal valueField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <summary>
        /// Each BoundPropertyFloat carries its Name and Value as two attributes on one element, so
        /// one array item is one name and value pair.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ProjectThemeOperationLog {
        
        private object monolithicThemeOperationsField;
        
        private byte themeIDField;
        
        /// <summary>
        /// As with Effects, the object type leaves this content unbound to any class here.
        /// </summary>
        public object MonolithicThemeOperations {
            get {
                return this.monolithicThemeOperationsField;
            }
            set {
                this.monolithicThemeOperationsField = value;
            }
        }
        
        /// <summary>
        /// A byte attribute, so the themeID must lie within 0 to 255 to deserialize.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte themeID {
            get {
                return this.themeIDField;
            }
            set {
                this.themeIDField = value;
            }
        }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ProjectAudioDuckingProperties {
        
        private string emphasisPlaceholderIDField;
        
        /// <summary>
        /// This class holds only this one optional string attribute; it is null when absent and
        /// omitted on write.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string emphasisPlaceholderID {
            get {
                return this.emphasisPlaceholderIDField;
            }
            set {
                this.emphasisPlaceholderIDField = value;
            }
        }
    }
}
