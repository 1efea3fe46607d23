namespace RemoteDesktopManager.MovieMaker {
    // The root and the clips of a Windows Live Movie Maker project (.wlmp); MovieMaker2.xml.cs
    // holds the rest of the document.
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class Project {
        
        /// <summary>
        /// Written as a MediaItems element holding one MediaItem element per item.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("MediaItem", IsNullable=false)]
        public ProjectMediaItem[] MediaItems { get; set; }
        
        public ProjectExtents Extents { get; set; }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("BoundPlaceholder", IsNullable=false)]
        public ProjectBoundPlaceholder[] BoundPlaceholders { get; set; }
        
        public ProjectBoundProperties BoundProperties { get; set; }
        
        public ProjectThemeOperationLog ThemeOperationLog { get; set; }
        
        public ProjectAudioDuckingProperties AudioDuckingProperties { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string name { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte themeId { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint version { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string templateID { get; set; }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ProjectMediaItem {
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int id { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string filePath { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int arWidth { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int arHeight { get; set; }
        
        /// <summary>
        /// Seconds of the whole source file, before any trim.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double duration { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte stabilizationMode { get; set; }
        
        /// <summary>
        /// addClip writes 1 for a video, 2 for an image and 4 for a background audio file.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte mediaItemType { get; set; }
    }
    
    /// <summary>
    /// The clip arrays are written without wrapper elements, each member's elements in a run: every
    /// VideoClip before every ImageClip, then AudioClip, then ExtentSelector, whatever their place
    /// on the timeline. The play order comes from the ExtentRefs of the selectors.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ProjectExtents {
        
        [System.Xml.Serialization.XmlElementAttribute("VideoClip")]
        public ProjectExtentsVideoClip[] VideoClip { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute("ImageClip")]
        public ProjectExtentsImageClip[] ImageClip { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute("AudioClip")]
        public ProjectExtentsAudioClip[] AudioClip { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute("ExtentSelector")]
        public ProjectExtentsExtentSelector[] ExtentSelector { get; set; }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ProjectExtentsVideoClip {
        
        /// <summary>
        /// A plain object is written as an empty element; left null, the element would be left out
        /// of the file.
        /// </summary>
        public object Effects { get; set; } = new object();
        
        public object Transitions { get; set; } = new object();
        
        public ProjectBoundProperties BoundProperties { get; set; }
        
        /// <summary>
        /// Ids are bytes, so they run from 0 to 255; addClip numbers clips from 5 upward.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte extentID { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte gapBefore { get; set; }
        
        /// <summary>
        /// Refers to the id of a ProjectMediaItem, which addClip numbers from 1.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int mediaItemID { get; set; }
        
        /// <summary>
        /// inTime and outTime are seconds into the source file; outTime is inTime plus the trimmed
        /// length.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double inTime { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double outTime { get; set; }
        
        /// <summary>
        /// addClip never sets speed, so every clip is written with a speed of 1.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double speed { get; set; } = 1;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte stabilizationMode { get; set; }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ProjectExtentsImageClip {
        
        public object Effects { get; set; } = new object();
        
        public object Transitions { get; set; } = new object();
        
        /// <summary>
        /// Typed as object rather than ProjectBoundProperties, so an image clip always carries an
        /// empty BoundProperties and no volume.
        /// </summary>
        public object BoundProperties { get; set; } = new object();
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte extentID { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte gapBefore { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int mediaItemID { get; set; }
        
        /// <summary>
        /// Seconds the image stays on screen; its media item has a duration of 0.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double duration { get; set; }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ProjectExtentsAudioClip {
        
        public object Effects { get; set; } = new object();
        
        public object Transitions { get; set; } = new object();
        
        public ProjectBoundProperties BoundProperties { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte extentID { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte gapBefore { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int mediaItemID { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double inTime { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double outTime { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double speed { get; set; } = 1;
    }
}
