#pragma warning disable 1591

namespace Procure.Droid {
    
    
    /// <summary>
    ///  Fake class to allow compilation of library project.
    /// </summary>
    public partial class Resource {
        /// <summary>
        ///  Fake class to allow compilation of library project.
        /// </summary>
        public partial class Styleable {
            
            static Styleable() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Styleable() {
            }
        }
        
        public partial class Xml {
            
            // aapt resource value: 0x7f0f0000
            public const int chart_palettes_dark_selected = 2131689472;
            
            // aapt resource value: 0x7f0f0001
            public const int chart_palettes_default_dark = 2131689473;
            
            // aapt resource value: 0x7f0f0002
            public const int chart_palettes_default_light = 2131689474;
            
            // aapt resource value: 0x7f0f0003
            public const int chart_palettes_light_selected = 2131689475;
            
            // aapt resource value: 0x7f0f0004
            public const int file_paths = 2131689476;
            
            // aapt resource value: 0x7f0f0005
            public const int xamarin_essentials_fileprovider_file_paths = 2131689477;
            
            static Xml() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Xml() {
            }
        }
    }
}
#pragma warning restore 1591
