/*
 * Holds a growable list of AdditionalNote entries and renders them as XML. AddEntry and SetCount
 * create each note with minimum and alternate version 12.0. BuildXml walks Items by index and
 * wraps each note it emits in add tags or mod tags, depending on currentMode.
 */
namespace QuickBooksRequests
{
	internal sealed class AdditionalNoteList : LineGroup
	{
		public AdditionalNoteList(object owner, string elementName, string groupName, string retName, string groupRetName, int addRequirement, int modRequirement, int queryRequirement)
			: base(owner, elementName, groupName, retName, groupRetName, addRequirement, modRequirement, queryRequirement)
		{
		}

		/// <summary>
		/// Items is created on the first call. Each call then appends one new note whose value is
		/// set from value.
		/// </summary>
		public override void AddEntry(string value)
		{
			bool flag = this.Items == null;
			if (flag)
			{
				this.Items = new ConnectionList();
			}
			AdditionalNote note = new AdditionalNote();
			note.SetMinVersion("12.0");
			note.SetAltVersion("12.0");
			note.SetValue(value);
			this.Items.Add(note);
		}

		/// <summary>
		/// Null Items gives the empty string. Only notes whose isSkipped flag is true are emitted.
		/// In mode 1, a note whose XML has no &lt;NoteID&gt; gets its ID XML put in front. Text
		/// that does not already start with an open tag is wrapped in OpenTag/CloseTag in mode 0,
		/// and in ModOpenTag/ModCloseTag in any other mode.
		/// </summary>
		internal override string BuildXml()
		{
			bool flag = this.Items == null;
			string result;
			if (flag)
			{
				result = "";
				return result;
			}
			string text = "";
			int num = 0;
			while (num < this.Items.ig())
			{
				AdditionalNote note = (AdditionalNote)this.Items.I(num);
				flag = note.isSkipped;
				if (flag)
				{
					string text2 = note.BuildXml();
					flag = (this.currentMode != 1 || text2.IndexOf("<NoteID>") >= 0);
					if (!flag)
					{
						text2 = note.GetNoteId() + text2;
					}
					flag = (!text2.StartsWith(note.OpenTag()) && !text2.StartsWith(note.ModOpenTag()));
					if (flag)
					{
						text2 = ((this.currentMode == 0) ? note.OpenTag() : note.ModOpenTag()) + text2 + ((this.currentMode == 0) ? note.CloseTag() : note.ModCloseTag());
					}
					text += text2;
				}
				num++;
			}
			result = text;
			return result;
		}

		/// <summary>
		/// Items must already exist, because neither this method nor SetCount creates it.
		/// </summary>
		public int GetCount()
		{
			int result = this.Items.ig();
			return result;
		}

		/// <summary>
		/// Example: with 2 items, SetCount(5) gives a difference of 3 and appends three empty
		/// notes. SetCount(1) gives a difference of -1, so 1 is passed to Items.a instead.
		/// </summary>
		public void SetCount(int count)
		{
			int num = count - this.GetCount();
			bool flag = num < 0;
			if (flag)
			{
				this.Items.a(count);
			}
			else
			{
				while (num > 0)
				{
					AdditionalNote note = new AdditionalNote();
					note.SetMinVersion("12.0");
					note.SetAltVersion("12.0");
					this.Items.Add(note);
					num--;
				}
			}
		}
	}
}
