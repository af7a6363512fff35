// Resource ids for the app's Android resources (Resources/drawable, layout), numbered as aapt numbers them.
#pragma warning disable 1591

namespace Procure.Droid {

    public partial class Resource {

        public partial class Drawable {
            /// <summary>
            /// Values of one type run consecutively in name order, and ic_ names sort before icon
            /// because '_' comes before 'o'. Each number therefore depends on the full set of
            /// drawables, not only on its own file.
            /// </summary>
            public const int ic_add_white_24dp = 2130837504;
            public const int ic_attach_white_24dp = 2130837505;
            public const int ic_cart_white_24dp = 2130837506;
            public const int ic_chat_white_24dp = 2130837507;
            public const int ic_check_white_24dp = 2130837508;
            public const int ic_close_white_24dp = 2130837509;
            public const int ic_delete_white_24dp = 2130837510;
            public const int ic_more_horizontal_white_24dp = 2130837511;
            public const int ic_pause_white_24dp = 2130837512;
            public const int ic_purchase_white_24dp = 2130837513;
            public const int ic_rotate_3d_white_24dp = 2130837514;
            public const int ic_save_white_24dp = 2130837515;
            public const int ic_scanner = 2130837516;
            public const int ic_send_white_24dp = 2130837517;
            public const int icon = 2130837518;
            public const int icon_128 = 2130837519;
        }

        public partial class Id {
            /// <summary>
            /// The satellite menu's button id and its layout are each the only entry of their type,
            /// so each takes that type's first value.
            /// </summary>
            public const int SatelliteMenuButton = 2131361792;
        }

        public partial class Layout {
            public const int SatelliteMenu = 2130903040;
        }
    }
}
#pragma warning restore 1591
