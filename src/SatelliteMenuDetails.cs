/*
 * Describes the buttons of a satellite-style context menu. Each SatelliteMenuDetail maps one
 * ContextMenuItem to its image file, and SatelliteMenuDetails groups those items with the main
 * button image and a callback that takes a ContextMenuItem.
 */
using System;
using System.Collections.Generic;
using static Procure.Cache;

namespace Procure
{
  public class SatelliteMenuDetail
  {
    public string Image { get; set; }

        /// <summary>
        /// Set to 50 by the constructor for every item; a caller may change it afterwards.
        /// </summary>
        public int ImageSize { get; set; }

        /// <summary>
        /// Never assigned here, so it stays 0 unless a caller sets it.
        /// </summary>
        public int AndroidResourceId { get; set; }

        public ContextMenuItem Tag { get; set; }

    public SatelliteMenuDetail(ContextMenuItem tag)
    {
      Tag = tag;
      ImageSize = 50;
      // Any tag without a case below leaves Image null while ImageSize is still 50.
      switch (Tag)
      {
        case ContextMenuItem.CreateCart:
          Image = "addtocart.png";
            break;
        case ContextMenuItem.Approve:
          Image = "approve.png";
          break;
        case ContextMenuItem.Deny:
          Image = "deny.png";
          break;
        case ContextMenuItem.Hold:
          Image = "hold.png";
          break;
        case ContextMenuItem.Info:
          Image = "info.png";
          break;
        case ContextMenuItem.Release:          
          Image = "release.png";
          break;
        case ContextMenuItem.Save:
          Image = "save.png";
          break;
        case ContextMenuItem.Add_Attachment:
                    Image = "attach.png";
                    break;
        case ContextMenuItem.Add_Invoice_Item:
                    Image = "additem.png";
          break;
        case ContextMenuItem.Add_Offline_Invoice:
                    Image = "addinvoice.png";
          break;
        case ContextMenuItem.Delete:
                    Image = "delete.png";
                    break;
        case ContextMenuItem.Submit_Offline_Invoice:
          Image = "submittext.png";
          break;
        case ContextMenuItem.Checkout:
                    Image = "checkout.png";
                    break;
        case ContextMenuItem.Order:
                    Image = "ordernow.png";
                    break;
      }

    }

  }

    public class SatelliteMenuDetails
    {
        public string MainButtonImage { get; set; }

        /// <summary>
        /// Takes a ContextMenuItem, the same type as each item's Tag.
        /// </summary>
        public Action<ContextMenuItem> OnSelect { get; set; }

        public List<SatelliteMenuDetail> Items { get; set; }

    }
}
