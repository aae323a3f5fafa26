/*
 * Holds the fields describing one request, most of them strings plus integer, flag, version and
 * timestamp values. Both constructors set every string field to an empty string. The two-argument
 * constructor keeps its string as Key and its integer as Kind. Equality is not based on field
 * values: a record equals itself, or a string that matches its Key.
 */
namespace QuickBooksRequests
{
	// Container class for data of a single request.
	internal sealed class RequestRecord
	{
#region member variables

		public string Name;
		public string Title;
		public string Description;
		public string Owner;
		public string Label;
		public string Category;
		public string Tag;
		public string Comment;
		public string Code;
		public string Reference;
		public string Source;
		public string Key;
		public string Note = "";
		public int Kind = 0;
		public int Status = 0;
		public int LineId = -1;
		public int ParentId = -1;
		public int RowIndex = -1;
		public bool IsActive = false;
		public bool IsLocked = false;
		public string Version = "11";
		public int Revision = 0;
		public System.DateTime Timestamp = default(System.DateTime);

#endregion

		// Default ctor. Supplies default values for all values.
		public RequestRecord()
		{
			this.Key = "";
			this.Kind = 0;
			this.LineId = -1;
			ParentId = -1;
			Note = "";
			this.Status = 0;

			// Key is part of this chain, so it ends up empty here as well.
			Name = Title = Description = Owner = Label = Category = Tag = Comment = Code = Reference = Source = Key = "";

			this.IsActive = false;
			IsLocked = false;
			Version = "11";
			this.Revision = 0;
		}

		// Ctor that takes 2 params.
		public RequestRecord(string reqString, int reqCode)
		{
			this.Key = reqString;
			this.Kind = reqCode;
			this.LineId = -1;
			ParentId = -1;
			this.RowIndex = -1;
			Note = "";
			this.Status = 0;

			// Key is left out of this chain so the reqString stored above survives; Revision and
			// Timestamp keep their field initializers.
			Name = Title = Description = Owner = Label = Category = Tag = Comment = Code = Reference = Source = "";

			this.IsActive = false;
			IsLocked = false;
			Version = "11";
		}

		/// <summary>
		/// Another RequestRecord with the same Key is not equal, because only reference identity or
		/// a string argument can return true. For example, a record with Key "abc" equals the
		/// string "abc".
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			if (ReferenceEquals(this, obj))
			{
				return true;
			}

			if (obj is string)
			{
				if (this.Key.Equals(obj))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// The hash comes from the base object, so it is per instance and does not depend on Key.
		/// </summary>
		public override int GetHashCode()
		{
			int iOrig = base.GetHashCode();

			return iOrig;
		}
	}
}
