/*
 * A master record identified by ID, Code and Name, with a combined display string and a
 * three-field copy.
 */
namespace Procure
{
    public class MasterDbModel: BaseModel, ICanDeepCopy<MasterDbModel>
    {
        public long ID { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// For example, Code "A1" with Name "Steel" gives "A1-Steel", while an empty Name gives
        /// just "A1".
        /// </summary>
        public string CodeName => !string.IsNullOrEmpty(Name) ? string.Format("{0}-{1}", Code, Name) : Code;

        /// <summary>
        /// Only these three fields are copied; Index keeps its current value.
        /// </summary>
        public void DeepCopy(MasterDbModel objectToCopy)
        {
            ID = objectToCopy.ID;
            Code = objectToCopy.Code;
            Name = objectToCopy.Name;
        }

		 public override int GetHashCode()
		{
			// Hashing on ID alone agrees with Equals, because records that are equal always share
			// the same ID.
			return ID.GetHashCode();
		}
		public override bool Equals(object obj)
        {
            var item = obj as MasterDbModel;
            if (item == null)
            {
                return false;
            }
            return ID == item.ID && Code == item.Code && Name == item.Name;



        }
    }
}
