/*
 * Base of the drop-down inputs. Render writes the input type and Text as its value. EndRender
 * closes the input with WriteEndInlineTag and then runs the tag body, where ListItem children can
 * add themselves to Items. InitScript sends the items to the client only when there are child
 * items or a ListItems string.
 */
namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// An input with a drop-down part on the client; its items are the ListItem children and the
    /// ListItems text ("value=text,...").
    /// </summary>
    public abstract class DropDownEditBase : CustomInput, ITagWithListItems
    {
        private readonly ListItemCollection items = new ListItemCollection();
        private string listItems;

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            writer.WriteTypeAttribute(GetInputTypeName());
            writer.WriteValueAttribute(Text);
        }

        protected override void EndRender(HtmlTextWriter writer)
        {
            base.EndRender(writer);
            writer.WriteEndInlineTag();
            // The body runs only after the input tag is closed, so any markup its children write
            // follows the input.
            InvokeBody(writer);
        }

        protected override void InitScript()
        {
            base.InitScript();
            // Either source is enough on its own; when both are empty, no items property is sent
            // at all.
            if (items.Count > 0 || !string.IsNullOrEmpty(listItems))
            {
                AddScriptProperty("items", ListItemCollection.GetScriptItems(items, listItems));
            }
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

        public int Width
        {
            get { return Style.Width; }
            set { Style.Width = value; }
        }
    }
}
