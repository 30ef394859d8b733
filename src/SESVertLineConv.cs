/*
 * Two WPF value converters that drive the connector lines drawn in the tree view. SESHorzLineConv
 * reads a TreeViewItem's position among its siblings and returns 0 or 1, so the first item gets 0
 * on its left side and the last item gets 0 on its right side. SESVertLineConv maps a tree node to
 * one of three shared lists, picked by the type of the relation that governs that line, or to null
 * where no line applies.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Controls;

namespace NewSES_Editor_WPF
{
    public class SESHorzLineConv : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            TreeViewItem temp = (TreeViewItem)value;
            ItemsControl parent = ItemsControl.ItemsControlFromItemContainer(temp);

            int myIndex = parent.ItemContainerGenerator.IndexFromContainer(temp);
            // With parameter "left" only the first sibling gets 0; any other parameter gives 0
            // only to the last. Example with three siblings: index 0 gives 0 for "left", index 2
            // gives 0 for "right", and index 1 gives 1 either way.
            if ((String)parameter == "left")
            {
                if (myIndex == 0)
                {
                    return 0;
                }
                return 1;
            }
            else
            {
                if (myIndex == parent.Items.Count - 1)
                {
                    return 0;
                }
                return 1;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    public class SESVertLineConv : IValueConverter
    {
        public static List<object> DECOMP_LIST;
        public static List<object> SPEC_LIST;
        public static List<object> MULTIPLE_LIST;
        /// <summary>
        /// The three lists are built once and shared by every converter instance. Every entry is 1,
        /// and only their lengths differ: 1 for decomposition, 2 for specialization and 3 for
        /// multiple.
        /// </summary>
        static SESVertLineConv()
        {
            DECOMP_LIST = new List<object>();
            SPEC_LIST = new List<object>();
            MULTIPLE_LIST = new List<object>();
            //middle, top, under
            DECOMP_LIST.Add(1);
            //middle, top, under
            SPEC_LIST.Add(1);
            SPEC_LIST.Add(1);
            //middle, top, under
            MULTIPLE_LIST.Add(1);
            MULTIPLE_LIST.Add(1);
            MULTIPLE_LIST.Add(1);
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            INode node = value as INode;
            Relation rel = node as Relation;
            // A relation with no children gets no bottom line.
            if (rel != null && (parameter as String) == "bottom" && rel.Children.Count == 0) return null;
            if (node.getParent() == null && (parameter as String) == "top") return null;
            // For an entity's top line, the parent relation decides. A multiple relation whose
            // siblings are shown gives the one-entry list; otherwise the parent's type is mapped
            // below.
            if (rel == null && (String)parameter == "top")
            {
                rel = node.getParent() as Relation;
                if (rel.Type == RelType.MULTIPLE && !rel.HideSibling)
                    return DECOMP_LIST;
            }
            // An entity's bottom line follows the type of its first child relation. An entity
            // without children reaches the final null.
            if (rel == null && (String)parameter == "bottom" && node.Children.Count != 0)
                rel = node.Children[0] as Relation;

            if (rel != null)
            {
                if (rel.Type == RelType.DECOMPOSITION)
                    return DECOMP_LIST;
                if (rel.Type == RelType.SPECIALIZATION)
                    return SPEC_LIST;
                if (rel.Type == RelType.MULTIPLE)
                    return MULTIPLE_LIST;
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
