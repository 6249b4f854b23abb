/*
 * Builds the designer UI in code: a three-column grid (toolbox, tree, scrollable details) shares
 * one outer grid cell with the error text, and visibility decides which of the two shows.
 * SetDocument fills the toolbox with every item of every template and rebuilds the tree from the
 * definition. Double-clicking a toolbox entry copies that item into the definition and rebuilds
 * the tree. Selecting a tree node lists its attributes in text boxes that write back through the
 * definition. SetErrorMessage hides the designer and also writes the message to the IDE output
 * pane.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using Norrovio.OntologyDesigner.Base.Ontology;
using Norrovio.OntologyDesigner.Common.EditorDependencies;
using Norrovio.Utils.Helpers;

namespace Norrovio.OntologyDesigner.Common
{
    /// <summary>
    /// The designer's top-level control: a toolbox with the templates' items (a double
    /// click adds a copy to the definition), a tree view of the definition's sections and
    /// items, and a details view with the selected item's attributes, editable. In place
    /// of a document it can show an error message.
    /// </summary>
    public class Editor : UserControl
    {
        /// <summary>
        /// In the code shown, this is used only to reach the output pane in SetErrorMessage.
        /// </summary>
        private readonly IIdeAccess ideAccess;
        private readonly Grid designer = new Grid();
        private readonly ListBox toolbox = new ListBox();
        private readonly TreeView tree = new TreeView();
        private readonly StackPanel details = new StackPanel();
        private readonly TextBlock errorMessage = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(8) };
        /// <summary>
        /// Null means no document is loaded: the designer is collapsed and the toolbox and tree are
        /// empty.
        /// </summary>
        private Document document;

        public Editor(IIdeAccess ideAccess)
        {
            ObjectHelper.CheckNotNull(ideAccess, nameof(ideAccess));
            this.ideAccess = ideAccess;

            // The order fixes the columns, because AddColumn uses the current child count as the
            // column index: toolbox 0, tree 1, details 2.
            AddColumn(toolbox);
            AddColumn(tree);
            AddColumn(new ScrollViewer { Content = details });
            toolbox.MouseDoubleClick += (sender, e) => AddSelectedTemplateItem();
            tree.SelectedItemChanged += (sender, e) => ShowDetails(tree.SelectedItem as TreeViewItem);
            // Both children sit in the same cell, so the designer and the error text overlap and
            // only their visibility separates them.
            Content = new Grid { Children = { designer, errorMessage } };
            // Starts in the empty state, with the designer collapsed and no error showing.
            SetDocument(null);
        }

        public void SetDocument(Document document)
        {
            this.document = document;
            errorMessage.Visibility = Visibility.Collapsed;
            designer.Visibility = document == null ? Visibility.Collapsed : Visibility.Visible;
            // The toolbox is cleared on each call, so items from a previous document's templates
            // do not remain.
            toolbox.Items.Clear();
            if (document != null)
                foreach (var template in document.Templates)
                    foreach (var section in template.Sections)
                        foreach (var item in BaseDefinition.GetItems(section))
                            toolbox.Items.Add(new ListBoxItem { Content = GetLabel(item), Tag = item });
            FillTree();
        }

        public void SetErrorMessage(string message)
        {
            errorMessage.Text = message;
            errorMessage.Visibility = Visibility.Visible;
            designer.Visibility = Visibility.Collapsed;
            ideAccess.OutputPane.Clear();
            ideAccess.OutputPane.OutputString(message + Environment.NewLine);
            ideAccess.OutputPane.Activate();
        }

        private void AddColumn(UIElement element)
        {
            designer.ColumnDefinitions.Add(new ColumnDefinition());
            // The count is read before the Add, so the first element gets column 0.
            Grid.SetColumn(element, designer.Children.Count);
            designer.Children.Add(element);
        }

        private static string GetLabel(XmlElement item)
        {
            var name = item.GetAttribute("Name");
            // Example: a ContentClass element with Name "Person" gives "ContentClass Person".
            // Without a Name attribute, GetAttribute returns "" and the label is only
            // "ContentClass".
            return name == "" ? item.Name : item.Name + " " + name;
        }

        private void FillTree()
        {
            tree.Items.Clear();
            // The details are cleared too, because their text boxes point at nodes that are being
            // dropped.
            details.Children.Clear();
            if (document == null)
                return;
            foreach (var section in document.Definition.Sections)
            {
                var sectionNode = new TreeViewItem { Header = section.Name, IsExpanded = true };
                foreach (var item in BaseDefinition.GetItems(section))
                    sectionNode.Items.Add(new TreeViewItem { Header = GetLabel(item), Tag = item });
                tree.Items.Add(sectionNode);
            }
        }

        private void AddSelectedTemplateItem()
        {
            var selected = toolbox.SelectedItem as ListBoxItem;
            if (selected == null)
                return;
            // With no document the toolbox is empty, so the null check above returns before this
            // line runs.
            document.Definition.AddItem((XmlElement)selected.Tag);
            FillTree();
        }

        private void ShowDetails(TreeViewItem node)
        {
            details.Children.Clear();
            // Section nodes carry no Tag, so selecting one leaves the details empty.
            var item = node == null ? null : node.Tag as XmlElement;
            if (item == null)
                return;
            foreach (XmlAttribute attribute in item.Attributes)
            {
                var name = attribute.Name;
                var box = new TextBox { Text = attribute.Value };
                // Every keystroke writes the attribute at once and marks the definition changed.
                // The header is relabelled so that an edited Name shows in the tree straight away.
                box.TextChanged += (sender, e) =>
                {
                    document.Definition.SetAttribute(item, name, box.Text);
                    node.Header = GetLabel(item);
                };
                details.Children.Add(new TextBlock { Text = name });
                details.Children.Add(box);
            }
        }
    }
}
