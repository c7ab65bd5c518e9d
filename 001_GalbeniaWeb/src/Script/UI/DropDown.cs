/*
 * Supplies the list data behind drop-down editors and columns. ListItem tags add themselves to
 * their nearest list-owning ancestor. During script setup, DropDownColumnBase either converts a
 * bound DataSource into a list of value/text dictionaries, or merges the registered items with a
 * comma-separated ListItems string into script items. The edit and column subclasses name their
 * client script type and add image or filter settings on top of that setup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace Galbenia.Web.Script.UI
{
	public sealed class ListItemCollection: List<ListItem>
	{
		public const string ValueField = "value";
		public const string TextField = "text";
		
		/// <summary>
		/// Builds one array with the tag items first and the parsed string entries after them. For
		/// "1=Black,Red", the first entry gets int value 1 and text "Black". The second has no '=',
		/// so its value is its index in the string, 1, and its text is "Red". Only the whole string
		/// is trimmed, so spaces around single entries stay, and in "a=b=c" everything after b is
		/// dropped.
		/// </summary>
		internal static object[] GetScriptItems(ListItemCollection items, string listItems)
		{
			int itemsCount = items.Count;

			int listItemsCount = 0;
			string[] splittedListItems = null;

			if(!string.IsNullOrEmpty(listItems))
			{				
				listItems = listItems.Trim();
				//treat as constants: Black=1,Red=2,...
				splittedListItems = listItems.Split(',');				
				listItemsCount = splittedListItems.Length;
			}

			object[] scriptItems = new object[itemsCount + listItemsCount];
			for (int i = 0; i < itemsCount; i++)
			{
				ListItem item = items[i];
				scriptItems[i] = new _ScriptListItem(item.Value, item.Text);
			}
			
			for(int i = 0; i < listItemsCount; i++)
			{
				string scriptItem = splittedListItems[i];
				string[] splittedItem = scriptItem.Split('=');

				object value;
				string text;

				if(splittedItem.Length >= 2)
				{
					value = GetValueForType(splittedItem[0]);
					text = splittedItem[1];
				}
				else
				{
					value = i;
					text = scriptItem;
				}
				
				scriptItems[itemsCount+i] = new _ScriptListItem(value, text);
			}
			
			return scriptItems;
		}
		
		/// <summary>
		/// Returns an int when the text parses as one, so "2" becomes 2 while "Red" stays a string;
		/// null is returned as is.
		/// </summary>
		private static object GetValueForType(object v)
		{
			if(v == null)
			{
				return v;
			}
			
			int result;
			if(int.TryParse(v.ToString(), out result))
			{
				return result;
			}
			
			return v;
		}
		
		/// <summary>
		/// Shape of one script item; its field names match the ValueField and TextField constants
		/// that InitScript sets as the data fields whenever these items are used.
		/// </summary>
		public class _ScriptListItem
		{
			public object value;
			public string text;
			
			public _ScriptListItem(object value, string text)
			{
				this.value = value;
				this.text = text;
			}
		}

		/// <summary>
		/// Turns a data source into a list of dictionaries keyed by the value and text field names.
		/// It may rewrite the ref field names so the caller sends matching names to the script. Any
		/// other source type is returned unchanged, with the field names left as given.
		/// </summary>
		internal static object ConvertDataSource(object dataSource, ref string dataValueField, ref string dataTextField)
		{
			if (dataSource is DataTable)
			{
				if (dataValueField == null || dataValueField == "")
				{
					throw new MissingAttributeException("DataValueField");
				}

				// Without a text field, the value column also serves as the text, so each
				// dictionary then holds a single key.
				if (dataTextField == null || dataTextField == "")
				{
					dataTextField = dataValueField;
				}

				DataTable dataTable = (DataTable)dataSource;
				ArrayList list = new ArrayList(dataTable.Rows.Count);

				foreach(DataRow row in dataTable.Rows)
				{
					Dictionary<string, object> o = new Dictionary<string, object>();
					o[dataValueField] = row[dataValueField];
					o[dataTextField] = row[dataTextField];
					list.Add(o);
				}

				return list;
			}
			else if (dataSource is IDictionary)
			{
				// Dictionary sources ignore the caller's field names: keys become string values
				// and the entries' values become texts.
				dataValueField = ValueField; 
				dataTextField = TextField;

				IDictionary dict = (IDictionary)dataSource;

				ArrayList list = new ArrayList(dict.Count);

				foreach (DictionaryEntry item in dict)
				{
					Dictionary<string, object> o = new Dictionary<string, object>();
					o[dataValueField] = item.Key.ToString();
					o[dataTextField] = item.Value;
					list.Add(o);
				}
				return list;
			}
			else if (dataSource is ICollection<string>)
			{
				// Each string's value is its zero-based position in enumeration order, so
				// {"Low","High"} gives 0 and 1.
				dataValueField = ValueField;
				dataTextField = TextField;

				ICollection<string> collection = (ICollection<string>)dataSource;

				ArrayList list = new ArrayList(collection.Count);

				int i=0;
				foreach (string item in collection)
				{
					Dictionary<string, object> o = new Dictionary<string, object>();
					o[dataValueField] = i;
					o[dataTextField] = item;
					list.Add(o);
					i++;
				}
				return list;
			}
			else
			{
				return dataSource;
			}
		}
	}

	/// <summary>
	/// Tag that, when run, adds itself to the Items of its nearest ITagWithListItems ancestor; Text
	/// is required, while Value may stay null.
	/// </summary>
	public class ListItem: Tag
	{	
		string text;
		object value;
		bool selected;
		
		public override void DoTag (HtmlTextWriter writer)
		{
			if(text == null)
				throw new MissingAttributeException("Text");
			
			ITagWithListItems itagWithListItems = (ITagWithListItems)FindAncestorWithType (typeof(ITagWithListItems));
			
			if(itagWithListItems == null)
				throw new ScriptTagException("This tag must be enclosed inside a ITagWithListItems tag");
		
			itagWithListItems.Items.Add(this);
		}
		
		public string Text
		{
			get { return text; }
			set { text = value; }
		}
		
		public object Value
		{
			get { return value; }
			set { this.value = value; }
		}
		
		public string ValueAsString
		{
			get 
			{ 
				if(value != null)
				{
					return value.ToString();
				}
				
				return null;
			}
		}
		
		public bool Selected
		{
			get { return selected; }
			set { selected = value; }
		}
		
	}
	
	[ChildType(TypeName = "ListItem")]
	public class DropDownEdit : DropDownEditBase
	{		
		protected override string GetScriptTypeName()
		{
			return "DropDownEdit";
		}
	}
	
	public class ImageDropDownEdit: DropDownEditBase
	{
		private int imageWidth = 0;
		private int imageHeight = 0;
		
		public ImageDropDownEdit()
		{
			// Set the default width to 16
			ImageWidth = 16;
		}
		
		protected override string GetInputTypeName()
		{
			return "image";
		}
		
		protected override void EndRender (HtmlTextWriter writer)
		{
			// The image input gets a blank image from the library's skin resources as its src.
			writer.WriteSrcAttribute(Page.GetGalbeniaWebResourceUrl("skins/blank.gif"));
			base.EndRender (writer);
		}
		
		protected override string GetScriptTypeName()
		{
			return "ImageDropDownEdit";
		}
		
		protected override void InitScript ()
		{
			base.InitScript ();
			AddScriptProperty("imageHeight", imageHeight, 0);
		}
		
		public int ImageWidth
		{
			get { return imageWidth; }
			set { 
				imageWidth = value;
				// With the default image width of 16, the edit becomes 41 wide.
				Width = value + 25;
			}
		}
		
		public int ImageHeight
		{
			get { return imageHeight; }
			set { imageHeight = value; }
		}
	}
	
	public class DropDownColumnBase: Column, ITagWithListItems
	{
		object dataSource;
		string dataValueField;
		string dataTextField;		
		string listItems;
		DropDownStyle dropDownStyle;
		string onDropDown;
		object defaultValue;
		string enabledField;
		
		/// <summary>
		/// Child ListItem tags add themselves here through the Items property.
		/// </summary>
		ListItemCollection items = new ListItemCollection();
		
		/// <summary>
		/// A bound DataSource takes precedence, and Items and ListItems are then ignored. Otherwise
		/// the tag and string items are used, and the field names are forced to value and text to
		/// match the script item shape. With neither source, no items property is added, but the
		/// field names are still sent as configured.
		/// </summary>
		protected override void InitScript ()
		{
			base.InitScript ();
			
			if(dataSource != null)
			{
				// Passing the fields by ref lets the conversion rewrite the stored DataValueField
				// and DataTextField, which the lines below then send.
				AddScriptProperty("items", ListItemCollection.ConvertDataSource(dataSource, ref dataValueField, ref dataTextField));				
			}
			else if(items.Count > 0 || !string.IsNullOrEmpty(listItems))
			{
				dataValueField = ListItemCollection.ValueField;
				dataTextField = ListItemCollection.TextField;
				AddScriptProperty("items", ListItemCollection.GetScriptItems(items, listItems));
			}
			AddScriptProperty("dataValueField",	dataValueField);
			AddScriptProperty("dataTextField",	dataTextField);
			AddScriptProperty("enabledField",	enabledField);
			AddScriptProperty("dropDownStyle",	dropDownStyle,	DropDownStyle.DropDown);
			AddScriptEvent("dropDown", onDropDown);
			AddScriptProperty("defaultValue", defaultValue);
		}

		public ListItemCollection Items
		{
			get { return items; }
		}

		public string ListItems
		{
			get { return listItems; }
			set { listItems = value; }
		}
		
		public string EnabledField
		{
			get { return enabledField; }
			set { enabledField = value; }
		}

		public object DataSource
		{
			get { return dataSource; }
			set { dataSource = value; }
		}

		public string DataValueField
		{
			get { return dataValueField; }
			set { dataValueField = value; }
		}

		public string DataTextField
		{
			get { return dataTextField; }
			set { dataTextField = value; }
		}
		
		public DropDownStyle DropDownStyle
		{
			get { return dropDownStyle; }
			set { dropDownStyle = value; }
		}
		
		public string OnDropDown
		{
			get { return onDropDown; }
			set { onDropDown = value; }
		}
		
		public object DefaultValue
		{
			get { return defaultValue; }
			set { defaultValue = value; }
		}
	}


	[ChildType(TypeName = "ListItem")]
	public class DropDownColumn: DropDownColumnBase
	{
		public DropDownColumn()
		{
			FilterType = DataFilterType.Range;
		}
		
		protected override string GetScriptTypeName()
		{
			return "DropDownColumn";
		}
	}

	public class DropDownCheckColumn: DropDownColumnBase
	{
		protected override string GetScriptTypeName()
		{
			return "DropDownCheckColumn";
		}
	}

	
	public class ImageDropDownColumn: DropDownColumnBase
	{
		int imageWidth = 0;
		int imageHeight = 0;	
	
		public ImageDropDownColumn()
		{
			// Set the default width to 16
			ImageWidth = 16;
		}
		
		protected override string GetScriptTypeName()
		{
			return "ImageDropDownColumn";
		}
		
		protected override void InitScript ()
		{
			base.InitScript ();
			AddScriptProperty("imageHeight", imageHeight, 0);
		}
		
		public int ImageWidth
		{
			get { return imageWidth; }
			set { 
				imageWidth = value;
				// The default image width of 16 makes the column 42 wide.
				Width = value + 26;
			}
		}
		
		public int ImageHeight
		{
			get { return imageHeight; }
			set { imageHeight = value; }
		}
	}
}
