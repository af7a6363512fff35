/*
 * XML-serializable model of the graph response: a wrapper holding repeated unqualified G elements.
 * Each G element maps to a record whose S, C, D, N and T child elements bind to the matching
 * properties. PieChartView parses N and D from text itself, while T arrives already typed as
 * decimal.
 */
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace Procure
{
	public class ArrayOfGraphResult : BaseModel
	{
		private ArrayOfGraphResultG[] gField;

		[XmlElement("G", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public ArrayOfGraphResultG[] G
		{
			get { return this.gField; }
			set { this.gField = value; }
		}
	}

	public class ArrayOfGraphResultG
	{
		private string sField;
		private string cField;
		private string dField;
		private string nField;
		/// <summary>
		/// Unlike the other fields this is decimal, so XmlSerializer rejects a T element that is
		/// not numeric.
		/// </summary>
		private decimal tField;

		[XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string S
		{
			get { return this.sField; }
			set { this.sField = value;}
		}

		[XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string C
		{
			get { return this.cField; }
			set { this.cField = value;}
		}

		[XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string D
		{
			get { return this.dField; }
			set { this.dField = value;}
		}

		[XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string N
		{
			get { return this.nField; }
			set { this.nField = value;}
		}

		[XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public decimal T
		{
			get { return this.tField; }
			set { this.tField = value;}
		}
	}
}
