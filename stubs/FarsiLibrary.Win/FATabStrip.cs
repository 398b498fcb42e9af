// Stand-in for the FarsiLibrary.Win tab strip, an outside library that no package registry serves.
// It is built on the WinForms TabControl and offers only the members this program calls.
using System.Windows.Forms;

namespace FarsiLibrary.Win
{
    public delegate void TabStripItemChangedHandler(TabStripItemChangedEventArgs e);

    public delegate void TabStripItemClosingHandler(TabStripItemClosingEventArgs e);

    /// <summary>
    /// A tab strip whose pages are FATabStripItems. Selecting a page raises
    /// TabStripItemSelectionChanged; a middle click on a tab raises TabStripItemClosing and, unless
    /// cancelled, removes that tab.
    /// </summary>
    public class FATabStrip : TabControl, System.ComponentModel.ISupportInitialize
    {
        private readonly FATabStripItemCollection items;

        public FATabStrip()
        {
            this.items = new FATabStripItemCollection(this);
        }

        public event TabStripItemChangedHandler TabStripItemSelectionChanged;

        public event TabStripItemClosingHandler TabStripItemClosing;

        public FATabStripItemCollection Items
        {
            get { return this.items; }
        }

        public FATabStripItem SelectedItem
        {
            get { return this.SelectedTab as FATabStripItem; }
            set { this.SelectedTab = value; }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        protected override void OnSelectedIndexChanged(System.EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            if (this.TabStripItemSelectionChanged != null)
            {
                this.TabStripItemSelectionChanged(new TabStripItemChangedEventArgs(this.SelectedItem));
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button != MouseButtons.Middle)
            {
                return;
            }
            for (int i = 0; i < this.TabCount; i++)
            {
                FATabStripItem item = this.TabPages[i] as FATabStripItem;
                if (item != null && this.GetTabRect(i).Contains(e.Location))
                {
                    TabStripItemClosingEventArgs args = new TabStripItemClosingEventArgs(item);
                    if (this.TabStripItemClosing != null)
                    {
                        this.TabStripItemClosing(args);
                    }
                    if (!args.Cancel)
                    {
                        this.items.Remove(item);
                    }
                    return;
                }
            }
        }
    }

    /// <summary>
    /// One page of a FATabStrip. Setting Selected to true selects it in its strip.
    /// </summary>
    public class FATabStripItem : TabPage
    {
        public FATabStripItem()
        {
        }

        public FATabStripItem(string caption) : base(caption)
        {
        }

        public bool Selected
        {
            get
            {
                FATabStrip strip = this.Parent as FATabStrip;
                return strip != null && strip.SelectedItem == this;
            }
            set
            {
                FATabStrip strip = this.Parent as FATabStrip;
                if (value && strip != null)
                {
                    strip.SelectedItem = this;
                }
            }
        }
    }

    /// <summary>
    /// The pages of one strip, in tab order.
    /// </summary>
    public class FATabStripItemCollection
    {
        private readonly FATabStrip owner;

        internal FATabStripItemCollection(FATabStrip owner)
        {
            this.owner = owner;
        }

        public int Count
        {
            get { return this.owner.TabPages.Count; }
        }

        public FATabStripItem this[int index]
        {
            get { return (FATabStripItem)this.owner.TabPages[index]; }
        }

        public void Add(FATabStripItem item)
        {
            this.owner.TabPages.Add(item);
        }

        public void Insert(int index, FATabStripItem item)
        {
            this.owner.TabPages.Insert(index, item);
        }

        public void Remove(FATabStripItem item)
        {
            this.owner.TabPages.Remove(item);
        }

        public void RemoveAt(int index)
        {
            this.owner.TabPages.RemoveAt(index);
        }

        public void Clear()
        {
            this.owner.TabPages.Clear();
        }
    }

    public class TabStripItemChangedEventArgs : System.EventArgs
    {
        public TabStripItemChangedEventArgs(FATabStripItem item)
        {
            this.Item = item;
        }

        public FATabStripItem Item { get; private set; }
    }

    public class TabStripItemClosingEventArgs : System.EventArgs
    {
        public TabStripItemClosingEventArgs(FATabStripItem item)
        {
            this.Item = item;
        }

        public FATabStripItem Item { get; private set; }

        public bool Cancel { get; set; }
    }
}
