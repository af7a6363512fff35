/*
 * Stores a row index that selects alternating colors, and provides a memberwise shallow copy.
 */
using System;
using Xamarin.Forms;

namespace Procure
{
	public class BaseModel
	{
		public int Index { get; set; }
		public Color BackgroundColor
		{
			// Odd indexes get AlternateRow; even ones, including 0, get Row.
			get { return Index % 2 != 0 ? UIStyles.AlternateRow : UIStyles.Row; }
		}

		public virtual BaseModel ShallowCopy()
		{
			return (BaseModel)this.MemberwiseClone();
		}
	}

}
