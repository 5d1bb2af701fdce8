/*
 * Wraps a ToolStripItem so menus can be built from adapters and handed to WinForms through
 * GetToolStripItem or the implicit conversion. The public constructors always make a
 * ToolStripMenuItem; the protected one lets a subclass wrap any item, as the separator does.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Mars.Common.Controls
{
    /// <summary>
    /// A menu item that converts to the ToolStripItem it wraps, so it can be added straight to
    /// another item's Items.
    /// </summary>
    public class MenuItemAdapter
    {
        private readonly ToolStripItem item;

        protected MenuItemAdapter(ToolStripItem item)
        {
            this.item = item;
        }

        public MenuItemAdapter(string text) : this(new ToolStripMenuItem(text))
        {
        }

        public MenuItemAdapter(string text, Image image, EventHandler click) : this(new ToolStripMenuItem(text, image, click))
        {
        }

        public MenuItemAdapter(Image image) : this(new ToolStripMenuItem(image))
        {
        }

        /// <summary>
        /// Items, ShortcutKeys and Checked go through this cast, so on a wrapped separator they
        /// throw InvalidCastException; the other properties use the base item and work for any
        /// kind.
        /// </summary>
        private ToolStripMenuItem MenuItem
        {
            get { return (ToolStripMenuItem)item; }
        }

        /// <summary>
        /// This is the drop-down list; an adapter added here is converted by the implicit operator
        /// below.
        /// </summary>
        public ToolStripItemCollection Items
        {
            get { return MenuItem.DropDownItems; }
        }

        public Keys ShortcutKeys
        {
            get { return MenuItem.ShortcutKeys; }
            set { MenuItem.ShortcutKeys = value; }
        }

        public bool Checked
        {
            get { return MenuItem.Checked; }
            set { MenuItem.Checked = value; }
        }

        public bool Enabled
        {
            get { return item.Enabled; }
            set { item.Enabled = value; }
        }

        public ToolStripItemAlignment Alignment
        {
            get { return item.Alignment; }
            set { item.Alignment = value; }
        }

        /// <summary>
        /// The text that an item showing only its image gives as its tool tip.
        /// </summary>
        public string ContextMenuText
        {
            get { return item.ToolTipText; }
            set { item.ToolTipText = value; }
        }

        public ContentAlignment ImageAlign
        {
            get { return item.ImageAlign; }
            set { item.ImageAlign = value; }
        }

        public TextImageRelation TextImageRelation
        {
            get { return item.TextImageRelation; }
            set { item.TextImageRelation = value; }
        }

        public ToolStripItem GetToolStripItem()
        {
            return item;
        }

        /// <summary>
        /// Lets an adapter be passed wherever a ToolStripItem is expected; a null adapter throws
        /// NullReferenceException here.
        /// </summary>
        public static implicit operator ToolStripItem(MenuItemAdapter adapter)
        {
            return adapter.item;
        }
    }

    public class MenuItemSeparator : MenuItemAdapter
    {
        /// <summary>
        /// Goes through the protected constructor, since no public one takes an item.
        /// </summary>
        public MenuItemSeparator() : base(new ToolStripSeparator())
        {
        }
    }
}
