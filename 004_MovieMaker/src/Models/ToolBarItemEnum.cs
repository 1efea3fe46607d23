namespace MovieMaker.Models
{
    /// <summary>
    /// Members after _Undefined are numbered implicitly, so adding or moving one shifts the numbers
    /// of everything after it.
    /// </summary>
    public enum ToolBarItemEnum
    {
        // Title Row
        _Undefined = 0,

        _Add_Title,
        _Voice_Note,
        _Extract_MP3,

        // Tools Row
        Move_Left,
        Split, 
        Trim,
        Move_Right,
        
        Delete,
        Cut,
        Copy,
        Paste,

        Replace,
        Crop,
        Detach,

        // Effects Rows
        Gray_FX,
        Fisheye_FX,
        Pinch_FX,
        Warp_FX,

        Invert_FX,
        Slow_FX,
        Sepia_FX,
        Bright_FX,

        LeftShadow_FX,
        BlueContrast_FX,
        Edge_FX,
        Toon_FX,

        Twirl_FX,

        // Transitions Row
        AudioFade_TR,
        Fade_TR,
        CrossFade_TR,
        Slide_TR,

        Stripe_TR,
        Twist3D_TR,
        Fold3D_TR,
        ZoomRotate_TR,

        AudioLevel,
        Image_Edit,

        _All_Durations,
        Still_Frame,

        Merge_Ext,
        Merge_Int,

        _Mute_Clips,
        _ClipAdd,
        _ImageAdd,
        _TrackAdd,
        _Slowly_FX,
        _AddSilence,

        /// <summary>
        /// The category members come last, after every tool, effect and transition item.
        /// </summary>
        Effects_Category,
        Effects2_Category,
        Transitions_Category,

        /// <summary>
        /// Editor modes, not tools (the toolbar leaves them out); appended so that no stored value
        /// changes.
        /// </summary>
        Movie,
        TextBoxOverlay
    }
}
