/*
 * Models one AdditionalNotes element as a field that owns three child fields: note ID, date and
 * note text. It renders them as an XML fragment. OnInitialized builds the Children array and the
 * three child fields that GetText and GetNoteId read, so it must have run before either is called.
 * AdditionalNoteList creates these notes, sets their values and builds their XML.
 */
namespace QuickBooksRequests
{
	internal sealed class AdditionalNote : AddModField, System.ICloneable
	{
		/// <summary>
		/// -1 marks an unset ID: OnInitialized creates it with -1, and GetText and GetNoteId
		/// compare against -1.
		/// </summary>
		private IntegerField noteId;
		private DateField noteDate;
		private TextField noteText;
		public AdditionalNote()
			: this(null, "AdditionalNotes", "AdditionalNotes", 1, 1, 2)
		{
		}

		public AdditionalNote(object owner, string elementName, string xmlName, int addRequirement, int modRequirement, int queryRequirement)
			: base(owner, elementName, xmlName, addRequirement, modRequirement, queryRequirement)
		{
			this.Initialize("AdditionalNotes", 1, 1, 2);
			this.SetPrefix("AdditionalNotes");
		}

		/// <summary>
		/// MemberwiseClone makes a shallow copy. The clone shares the same noteId, noteDate,
		/// noteText and Children objects, so a value set through one copy shows in the other.
		/// </summary>
		public object Clone()
		{
			object result = this.MemberwiseClone();
			return result;
		}

		protected internal override void OnInitialized()
		{
			this.noteId = new IntegerField(null, -1, "NoteID", "NoteID", 2, 0, 2);
			this.noteDate = new DateField(null, "", "Date", "Date", 2, 2, 0);
			this.noteText = new TextField(null, "", "Note", "Note", 0, 0, 2);
			this.ChildCount = 0;
			// The array has exactly three slots, one per child. Adding a fourth child without
			// enlarging it would make the next ChildCount++ index run past the end and throw.
			this.Children = new FieldBase[3];
			this.Children[this.ChildCount++] = this.noteId;
			this.Children[this.ChildCount++] = this.noteDate;
			this.Children[this.ChildCount++] = this.noteText;
		}

		public override string OpenTag()
		{
			string result = "<AdditionalNotes>";
			return result;
		}

		public override string CloseTag()
		{
			string result = "</AdditionalNotes>";
			return result;
		}

		/// <summary>
		/// Joins the XML of only the children that hold a value: the ID when it is not -1, and the
		/// date and text when their safe value is non-empty. With nothing set, the result is the
		/// empty string.
		/// </summary>
		public string GetText()
		{
			string text = "";
			bool flag = this.noteId.GetIntValue() != -1;
			if (flag)
			{
				text += this.noteId.BuildXml();
			}
			flag = (this.noteDate.GetValueSafe().Length != 0);
			if (flag)
			{
				text += this.noteDate.BuildXml();
			}
			flag = (this.noteText.GetValueSafe().Length != 0);
			if (flag)
			{
				text += this.noteText.BuildXml();
			}
			string result = text;
			return result;
		}

		/// <summary>
		/// Returns the ID's XML, or empty when the ID is still -1. AdditionalNoteList.BuildXml puts
		/// this in front of a note's XML when that XML lacks a &lt;NoteID&gt; tag.
		/// </summary>
		public string GetNoteId()
		{
			string result;
			bool flag = this.noteId.GetIntValue() != -1;
			if (flag)
			{
				result = this.noteId.BuildXml();
			}
			else
			{
				result = "";
			}
			return result;
		}
	}
}
