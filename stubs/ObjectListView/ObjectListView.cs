// A plain stand-in replacement for ObjectListView (BrightIdeasSoftware), written from its callers:
// a ListView whose rows are model objects, columns read by AspectName, check boxes bound to the
// CheckedAspectName property, and the column layout saved and restored as bytes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace BrightIdeasSoftware
{
    public class OLVColumn : ColumnHeader
    {
        public string AspectName { get; set; }
        public bool IsEditable { get; set; } = true;

        public string GetStringValue(object model)
        {
            // Only a public property named exactly by AspectName is read, so a dotted chain or a
            // field gives empty text here, unlike ObjectListView, which follows such aspect names.
            object value = model?.GetType().GetProperty(AspectName)?.GetValue(model, null);
            return value == null ? string.Empty : value.ToString();
        }
    }

    public class ObjectListView : ListView, ISupportInitialize
    {
        public List<OLVColumn> AllColumns { get; } = new List<OLVColumn>();
        public string CheckedAspectName { get; set; }
        /// <summary>
        /// Both settings are only stored and change nothing here, unlike ObjectListView.
        /// </summary>
        public bool ShowCommandMenuOnRightClick { get; set; }
        public bool UseExplorerTheme { get; set; }

        bool vetoed;

        protected override void OnItemCheck(ItemCheckEventArgs e)
        {
            CheckState wanted = e.NewValue;
            base.OnItemCheck(e);
            // Mono's ListViewItem ignores a NewValue that a handler changed; OnItemChecked undoes it.
            vetoed = e.NewValue != wanted;
        }

        protected override void OnItemChecked(ItemCheckedEventArgs e)
        {
            if (vetoed)
            {
                vetoed = false;
                e.Item.Checked = !e.Item.Checked;
                return;
            }
            SetChecked(e.Item.Tag, e.Item.Checked);
            base.OnItemChecked(e);
        }

        public IEnumerable Objects => Items.Cast<ListViewItem>().Select(i => i.Tag).ToList();
        public IList SelectedObjects => SelectedItems.Cast<ListViewItem>().Select(i => i.Tag).ToList();
        public object SelectedObject => SelectedItems.Count == 0 ? null : SelectedItems[0].Tag;

        public void AddObject(object model)
        {
            var item = new ListViewItem { Tag = model };
            Fill(item);
            Items.Add(item);
        }

        public void ClearObjects() => Items.Clear();

        public void RefreshObject(object model)
        {
            foreach (ListViewItem item in Items)
                if (item.Tag == model)
                    Fill(item);
        }

        void Fill(ListViewItem item)
        {
            item.SubItems.Clear();
            var columns = Columns.OfType<OLVColumn>().ToList();
            for (int i = 0; i < columns.Count; i++)
            {
                string text = columns[i].GetStringValue(item.Tag);
                if (i == 0) item.Text = text; else item.SubItems.Add(text);
            }
            if (CheckedAspectName != null)
                item.Checked = (bool)item.Tag.GetType().GetProperty(CheckedAspectName).GetValue(item.Tag, null);
        }

        void SetChecked(object model, bool value)
        {
            if (model != null && CheckedAspectName != null)
                model.GetType().GetProperty(CheckedAspectName).SetValue(model, value, null);
        }

        /// <summary>The columns' order and widths.</summary>
        public byte[] SaveState()
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            // Sort order and hidden columns are not saved here, unlike ObjectListView.
            writer.Write(Columns.Count);
            foreach (ColumnHeader column in Columns)
            {
                writer.Write(column.DisplayIndex);
                writer.Write(column.Width);
            }
            writer.Flush();
            return stream.ToArray();
        }

        public bool RestoreState(byte[] state)
        {
            var reader = new BinaryReader(new MemoryStream(state));
            if (reader.ReadInt32() != Columns.Count)
                return false;
            foreach (ColumnHeader column in Columns)
            {
                column.DisplayIndex = reader.ReadInt32();
                column.Width = reader.ReadInt32();
            }
            return true;
        }

        public void BeginInit() { }
        public void EndInit() { }
    }

    public class TypedObjectListView<T> where T : class
    {
        readonly ObjectListView olv;

        public TypedObjectListView(ObjectListView olv) { this.olv = olv; }

        public IList<T> Objects => olv.Objects.Cast<T>().ToList();
        public T SelectedObject => (T)olv.SelectedObject;
    }
}
