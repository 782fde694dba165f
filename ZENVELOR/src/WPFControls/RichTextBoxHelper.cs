/*
 * Keeps a FlowDocument's content in step with a XAML string held in the attached DocumentXaml
 * property. When the property changes by any route other than SetDocumentXaml, the change callback
 * parses the string as a single Paragraph and replaces the document's blocks with it.
 * SetDocumentXaml tags the element with a Guid and lists that Guid in a static list while it sets
 * the value. The callback runs during that set, sees the Guid and leaves the blocks alone. The
 * static list is shared by every element that uses the property.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;

namespace ZENVELOR.WPFControls
{
    /// <summary>
    /// Helper class for FlowDocument.
    /// </summary>
    public class RichTextBoxHelper : DependencyObject
    {
        /// <summary>
        /// List of <see cref="Guid"/>.
        /// </summary>
        private static List<Guid> _recursionProtection = new List<Guid>();

        /// <summary>
        /// Dependency property for FlowDocument.
        /// </summary>
        public static readonly DependencyProperty DocumentXamlProperty = DependencyProperty.RegisterAttached("DocumentXaml",
                                                      typeof(string), typeof(RichTextBoxHelper),
                                                      new FrameworkPropertyMetadata("",
                                                      FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                        new PropertyChangedCallback((DependencyObject obj, DependencyPropertyChangedEventArgs e) =>
                                        {
                                            // The callback assumes the target is a FlowDocument,
                                            // and on any other element this cast throws before the
                                            // try block is reached.
                                            var richTextBox = (FlowDocument)obj;
                                            // Skip changes made while the document is being set through SetDocumentXaml
                                            if (richTextBox.Tag != null && _recursionProtection.Contains((Guid)richTextBox.Tag))
                                            { return; }

                                            try
                                            {
                                                // Reads the new value back through the property,
                                                // which here gives the same string as the change
                                                // args.
                                                var xamlDocument = GetDocumentXaml(richTextBox);
                                                // Create the required streams and readers
                                                byte[] byteArray = Encoding.UTF8.GetBytes(xamlDocument);
                                                // The UTF-8 bytes give XamlReader.Load a stream to
                                                // parse; a null string makes GetBytes throw, the
                                                // catch swallows it and the blocks stay as they
                                                // were.
                                                MemoryStream stream = new MemoryStream(byteArray);
                                                // The parsed root must be a Paragraph; any other
                                                // root, such as a Section, fails the cast and the
                                                // document keeps its old blocks.
                                                Paragraph paragraph;
                                                // If the xaml document not empty, addd a paragraph and load XAML data.
                                                if (!string.IsNullOrEmpty(xamlDocument))
                                                    { paragraph = (Paragraph)XamlReader.Load(stream); }
                                                // Otherwise add an empty paragraph
                                                else
                                                    { paragraph = new Paragraph(); }
                                                // Each change replaces the existing blocks with
                                                // one paragraph.
                                                richTextBox.Blocks.Clear();
                                                richTextBox.Blocks.Add(paragraph);
                                            }
                                            // Invalid XAML is ignored.
                                            catch (Exception)
                                            { }
                                        })));

        public static string GetDocumentXaml(DependencyObject obj)
        { return (string)obj.GetValue(DocumentXamlProperty); }

        public static void SetDocumentXaml(DependencyObject obj, string value)
        {
            var element = (FrameworkContentElement)obj;
            // An element without a Guid tag gets a new one, so each element keeps its own key in
            // the static list across calls.
            if (element.Tag == null || (Guid)element.Tag == Guid.Empty)
            { element.Tag = Guid.NewGuid(); }

            _recursionProtection.Add((Guid)element.Tag);
            // The change callback runs inside this SetValue while the Guid is listed, so it
            // returns early and the blocks are not rebuilt, although the new string is still
            // stored.
            obj.SetValue(DocumentXamlProperty, value);
            // Removing the Guid right after the set lets later changes, such as those from
            // bindings, rebuild the document again.
            _recursionProtection.Remove((Guid)element.Tag);
        }
    }
}
