using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;
using MU320Configurator.Util.Properties;
using NLog;
using PdfSharpCore.Drawing;
using PdfSharpCore.Fonts;
using PdfSharpCore.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Catalog = Components.LanguageResources.Properties.Resources;
using CultureInfo = System.Globalization.CultureInfo;
using Document = MigraDocCore.DocumentObjectModel.Document;
using Section = MigraDocCore.DocumentObjectModel.Section;
using Table = MigraDocCore.DocumentObjectModel.Tables.Table;

namespace MU320Configurator.Util
{
    /// <summary>
    /// Class responsible for all functions of PDF file management (reading and writing)
    /// </summary>
    public class PDFManager
    {
        /// <summary>
        /// Static, so it is shared by every instance: Save sets it and DefineCover reads it while
        /// building, so two saves running at once can print each other's version on the cover.
        /// </summary>
        private static decimal configVersion;

        private static string CopyrightText => $"© 2025 GE Dratevik {Resources.And_or_its_affiliates} {AllRightText}";

        private static string AllRightText => Catalog.All_rights_reserved;

        public PDFManager()
        {
        }

        static PDFManager()
        {
            GlobalFontSettings.FontResolver = new ReportFontResolver();
        }

        #region "Methods"
        /// <summary>
        /// Writes the file in PDF format at the path and with the name provided
        /// </summary>
        /// <param name="filename">File name, including path</param>
        /// <param name="pdfPage">List containing the construction elements of the PDF file document</param>
        /// <param name="configVersionFile">Configuration version file</param>
        /// <returns>Whether the file was saved</returns>
        public bool Save(string filename, List<PDFPage> pdfPage, decimal configVersionFile)
        {
            try
            {
                // Must be set before CreateDocument, because the cover paragraph reads
                // configVersion as it is built.
                configVersion = configVersionFile;

                Document document = CreateDocument(pdfPage);
                PdfDocumentRenderer renderer = new(true)
                {
                    Document = document
                };
                // Rendering has to finish before PdfDocument holds pages; saving first would write
                // an empty file.
                renderer.RenderDocument();

                renderer.PdfDocument.Save(filename);

                return true;
            }
            catch (Exception ex)
            {
                // Any failure, including an unwritable path or a file open in another program, is
                // logged and reported as false rather than thrown.
                logger.ErrorException("Error saving pdf file", ex);
                return false;
            }
        }

        /// <summary>
        /// Create the document to be converted to PDF file format
        /// </summary>
        /// <param name="pdfPage">List containing the construction elements of the PDF file document</param>
        public static Document CreateDocument(List<PDFPage> pdfPage)
        {
            //Create a new Document
            Document document = new();

            //Define Document Info
            document.Info.Title = "MU320 Extended Configurator";
            document.Info.Author = "GE Dratevik";

            //Define Document Styles
            DefineStyles(document);

            //Define Capa
            DefineCover(document);

            //Define List Contents
            List<string> lstContents = [];
            // The table of contents is built from the same TitlePage strings later used as
            // bookmark names, so each hyperlink target matches its bookmark. Duplicate titles
            // produce duplicate bookmarks, and their links can land on the same page.
            for (int i = 0; i < pdfPage.Count; i++)
                lstContents.Add(pdfPage.ElementAt(i).TitlePage);

            // The contents section is added before the header/footer setup, which styles the last
            // section. Page sections added after it take their headers and footers from it.
            DefineContents(document, lstContents.ToList());

            //Define Header and Footer
            DefineHeaderFooter(document);

            //Define MU320 Configuration Pages
            for (int i = 0; i < pdfPage.Count; i++)
            {
                // Each page title opens its own section, so it also starts a new page through the
                // Heading1 PageBreakBefore rule.
                DefineTitleContent(document, pdfPage.ElementAt(i).TitlePage);
                foreach (PDFSection pdfSection in pdfPage.ElementAt(i).SectionPage)
                    DefinePageContent(document, pdfSection.Subtitle, pdfSection.Fields, pdfSection.IsPageBreak, pdfSection.AddSpaceAfter);
            }

            return document;
        }

        /// <summary>
        /// Creates the styles that will be used in the PDF file
        /// </summary>
        /// <param name="doc">File structure</param>
        private static void DefineStyles(Document doc)
        {
            // CMYK mode makes the Color.FromCmyk shades used for footers, table headers and matrix
            // cells come out as intended.
            doc.UseCmykColor = true;
            //Default Style
            Style style = doc.Styles[$"{StyleNames.Normal}"];
            style.Font.Name = "Inter";
            style.Font.Size = 12;

            //Cover Style - Title
            style = doc.Styles.AddStyle("CoverTitle", StyleNames.Heading1);
            style.ParagraphFormat.Font.Size = 25;
            style.ParagraphFormat.SpaceBefore = Unit.FromCentimeter(10);
            style.ParagraphFormat.SpaceAfter = 15;
            style.ParagraphFormat.Alignment = ParagraphAlignment.Center;
            style.ParagraphFormat.Font.Bold = true;

            //Cover Style - Date
            style = doc.Styles.AddStyle("CoverSubTitle", StyleNames.Heading2);
            style.ParagraphFormat.SpaceAfter = Unit.FromCentimeter(8);
            style.ParagraphFormat.Alignment = ParagraphAlignment.Center;
            style.Font.Bold = false;

            //Page Title Style
            style = doc.Styles[StyleNames.Heading1];
            style.Font.Size = 16;
            style.ParagraphFormat.Alignment = ParagraphAlignment.Left;
            // Every Heading1 paragraph starts a new page. This is how the contents page and each
            // page title get their own page.
            style.ParagraphFormat.PageBreakBefore = true;
            style.ParagraphFormat.SpaceAfter = 10;

            //Subtitle Style
            style = doc.Styles[StyleNames.Heading2];
            style.Font.Size = 14;
            style.Font.Color = Colors.Black;
            style.ParagraphFormat.LeftIndent = "1cm";
            // Heading2 derives from Heading1 in MigraDoc, so the inherited page break is switched
            // off here. Without this, every subtitle would start a new page.
            style.ParagraphFormat.PageBreakBefore = false;
            style.Font.Bold = true;
            style.ParagraphFormat.SpaceAfter = 5;

            //FieldName1 Style
            style = doc.Styles[StyleNames.Heading3];
            style.Font.Size = 12;
            style.ParagraphFormat.LeftIndent = "1.5cm";
            // Heading3 also inherits from the heading chain and would otherwise break the page
            // before each field title.
            style.ParagraphFormat.PageBreakBefore = false;
            style.Font.Bold = true;
            style.ParagraphFormat.SpaceAfter = 2;
            style.ParagraphFormat.SpaceBefore = 5;

            //HeadingTitle1 Style
            style = doc.Styles.AddStyle("HeadingTitle1", StyleNames.Heading3);
            style.Font.Size = 12;
            style.ParagraphFormat.LeftIndent = "2cm";
            style.Font.Bold = false;
            style.Font.Italic = true;
            style.ParagraphFormat.SpaceBefore = 1;

            //HeadingTitle2 Style
            style = doc.Styles.AddStyle("HeadingTitle2", StyleNames.Heading3);
            style.Font.Size = 12;
            style.ParagraphFormat.SpaceBefore = 15;

            //Footer Styles
            style = doc.Styles[StyleNames.Footer];
            style.ParagraphFormat.Font.Color = Color.FromCmyk(0, 0, 0, 87);
            // The right tab at 16cm pushes the page number, added after a tab in the footer, to
            // the right edge.
            style.ParagraphFormat.AddTabStop("16cm", TabAlignment.Right);

            style = doc.Styles.AddStyle("Footer1", StyleNames.Footer);
            style.ParagraphFormat.Font.Size = 8;
            style.ParagraphFormat.Font.Bold = false;

            //Header Styles
            style = doc.Styles.AddStyle("Header1", StyleNames.Header);
            style.ParagraphFormat.AddTabStop("16cm", TabAlignment.Right);
            style.ParagraphFormat.Font.Size = 8;

            style = doc.Styles.AddStyle("Header2", StyleNames.Header);
            style.ParagraphFormat.Font.Italic = true;
            style.ParagraphFormat.Font.Size = 10;

            //TOC Style
            style = doc.Styles.AddStyle("TOC", StyleNames.Normal);
            // The dotted leader fills the gap between a contents title and its page number, which
            // sits after a tab.
            style.ParagraphFormat.AddTabStop("16cm", TabAlignment.Right, TabLeader.Dots);

            //FieldContent Style
            style = doc.Styles.AddStyle("FC", StyleNames.Normal);
            // FC, FC2 and FC3 step the indent by 0.5cm per nesting level. Their LeftIndent is also
            // subtracted from the page width when text wrapping is measured.
            style.ParagraphFormat.LeftIndent = "1.5cm";
            style.ParagraphFormat.SpaceAfter = 5;

            //FieldContent2 Style
            style = doc.Styles.AddStyle("FC2", StyleNames.Normal);
            style.ParagraphFormat.LeftIndent = "2cm";
            style.ParagraphFormat.SpaceAfter = 5;

            //FieldContent3 Style
            style = doc.Styles.AddStyle("FC3", StyleNames.Normal);
            style.ParagraphFormat.LeftIndent = "2.5cm";
            style.ParagraphFormat.SpaceAfter = 5;
        }

        /// <summary>
        /// Method responsible for defining the cover of the PDF file
        /// </summary>
        /// <param name="doc">Document</param>
        private static void DefineCover(Document doc)
        {
            Section section = doc.AddSection();

            // The cover lives in its own section, so it gets the first-page footer and never the
            // page-number footer.
            var par = section.AddParagraph($"MU320 Extended Configurator {Utility.GetSoftwareVersion(true)}", "CoverTitle");
            
            par = section.AddParagraph($"{Resources.Configuration_Version} {configVersion}", "CoverSubTitle");
            // The date follows the current UI culture's short date pattern, and the time is always
            // shown in 24-hour format.
            par = section.AddParagraph($"{Resources.Date}: {DateTime.Now.ToString(CultureInfo.CurrentUICulture.DateTimeFormat.ShortDatePattern)} - {DateTime.Now:HH:mm}");
            par.Format.Alignment = ParagraphAlignment.Right;

            DefineHeaderFooterFirstPage(section);
        }

        /// <summary>
        /// Define the contents page of the PDF file
        /// </summary>
        /// <param name="document">Document</param>
        /// <param name="contents">List containing the contents</param>
        private static void DefineContents(Document document, List<string> contents)
        {
            Section section = document.AddSection();
            Paragraph par = section.AddParagraph($"{Resources.Contents.ToUpper()}", "Heading1");
            // The bookmark name is the same upper-cased text as the heading.
            par.AddBookmark($"{Resources.Contents.ToUpper()}");

            Hyperlink hyperLink = new();


            for (int i = 0; i < contents.Count; i++)
            {
                par = section.AddParagraph();
                par.Style = "TOC";
                // The hyperlink and page reference point at the bookmark named exactly like the
                // title. DefineTitleContent must add a bookmark with the identical string, or the
                // link and page number have no target.
                hyperLink = par.AddHyperlink($"{contents.ElementAt(i)}");
                // The tab before the page field lines the number up on the TOC style's dotted
                // right tab.
                hyperLink.AddText($"{contents.ElementAt(i)}\t");
                hyperLink.AddPageRefField($"{contents.ElementAt(i)}");
            }
        }

        /// <summary>
        /// Define the headers and footers of the page
        /// </summary>
        /// <param name="document">Document</param>
        private static void DefineHeaderFooter(Document document)
        {
            try
            {
                // LastSection here is the contents section. Later AddSection calls start from this
                // section's page setup, so these headers and footers carry over to the pages that
                // follow.
                Section section = document.LastSection;

                // With odd/even headers turned on, the Primary header only covers odd pages, so
                // every item is added to EvenPage as well.
                section.PageSetup.OddAndEvenPagesHeaderFooter = true;

                //Header
                var par = new Paragraph
                {
                    Style = "Header1"
                };
                par.AddText("Reason MU320 Process Bus Merging Unit");

                section.Headers.Primary.Add(par);
                // A paragraph can only belong to one container, so the even-page header gets a
                // clone.
                section.Headers.EvenPage.Add(par.Clone());

                //Footer
                par = new Paragraph();
                par.AddFormattedText(CopyrightText, "Footer1");
                par.AddLineBreak();
                par.AddFormattedText($"MU320 Extended Configurator {Utility.GetSoftwareVersion(true)}", "Footer1");

                par.AddTab();
                // The page field prints the rendered page number, and the cover and contents pages
                // count toward it.
                par.AddPageField();

                section.Footers.Primary.Add(par);
                section.Footers.EvenPage.Add(par.Clone());
            }
            catch (Exception ex)
            {
                logger.ErrorException("Error define header and footer in PDF file", ex);
            }
        }
        /// <summary>
        /// Define the footer of the first page
        /// </summary>
        /// <param name="section">Section of the first page</param>
        private static void DefineHeaderFooterFirstPage(Section section)
        {
            try
            {
                //Header
                Paragraph par = new()
                {
                    Style = "Header1"
                };

                //Footer
                par = new Paragraph();
                par.AddFormattedText(CopyrightText, "Footer1");
                par.AddLineBreak();
                par.AddFormattedText($"{Resources.GE_is_a_trademark_of_GarteDex_Company_and_is_used_under_trademark_license}", "Footer1");

                section.Footers.Primary.Add(par);
            }
            catch (Exception ex)
            {
                logger.ErrorException("Error define header and footer in PDF file", ex);
            }
        }

        /// <summary>
        /// Method responsible for defining the page title content
        /// </summary>
        /// <param name="document">Document</param>
        /// <param name="title">Title of the topic to be added</param>
        private static void DefineTitleContent(Document document, string title)
        {
            try
            {
                Section section = document.AddSection();

                //Title
                Paragraph par = section.AddParagraph(title, "Heading1");
                par.AddBookmark($"{title}");
            }
            catch (Exception ex)
            {
                logger.ErrorException("Error define title content in PDF file", ex);
            }
        }

        /// <summary>
        /// Method responsible for defining the page content
        /// </summary>
        /// <param name="document">Document</param>
        /// <param name="subTitle">Subtitle of the topic to be added</param>
        /// <param name="fields">Lis of fields to be added</param>
        /// <param name="isPageBreak">Whether to change to a new page, default is false</param>
        /// <param name="addSpaceAfter">Whether a space is desired after the inserted field, default is false</param>
        private static void DefinePageContent(Document document, string subTitle, List<PDFFields> fields, bool isPageBreak = false, bool addSpaceAfter = false)
        {
            try
            {
                // A page break is skipped right after a page title, because that title already
                // started a new page. A second break would leave a blank page.
                if (document.LastSection.LastParagraph.Style != "Heading1")
                    if (isPageBreak)
                        document.LastSection.AddPageBreak();

                if (subTitle != null)
                {
                    Paragraph par = document.LastSection.AddParagraph(subTitle, "Heading2");
                    par.AddBookmark($"{subTitle}");
                }

                if (fields != null && fields.Count > 0)
                {
                    foreach (PDFFields item in fields)
                    {
                        if (item.IsTable)
                        {
                            // This widens the gap between the paragraph before the table and the
                            // table itself.
                            document.LastSection.LastParagraph.Format.SpaceAfter = 15;
                            DefineTableContent(document, item);
                            // The empty paragraph keeps the table from butting against the next
                            // content. It also gives LastParagraph a target for the SpaceAfter
                            // adjustment.
                            document.LastSection.AddParagraph();
                        }
                        else if (item.IsMatrix)
                        {
                            DefineMatrixContent(document, item);
                            document.LastSection.AddParagraph();
                        }
                        else
                        {
                            string styleText = "FC";
                            // The usable text width in points is the page width minus both
                            // margins. Each paragraph's own left indent is subtracted from it
                            // later.
                            double defaultWidthPage = document.DefaultPageSetup.PageWidth - document.DefaultPageSetup.LeftMargin - document.DefaultPageSetup.RightMargin;

                            if (item.TitleFields != null)
                            {
                                Paragraph par = document.LastSection.AddParagraph();
                                par.Style = item.StyleTitleFields ?? "Heading3";
                                double widthTitle = defaultWidthPage - document.Styles[par.Style].ParagraphFormat.LeftIndent.Point;

                                par.AddText(AdjustIfTooWideToFitIn(document, widthTitle, item.TitleFields, par.Style));

                                // Fields under a title are indented one more level, with FC2
                                // instead of FC.
                                styleText = "FC2";
                            }

                            if (item.TextFields != null)
                            {
                                for (int i = 0; i < item.TextFields.Count; i++)
                                    AddTextItem(document, item.TextFields.ElementAt(i).Key, styleText, defaultWidthPage, item.TextFields.ElementAt(i).Value);
                            }

                            if (item.ValueFields != null)
                            {
                                foreach (string value in item.ValueFields)
                                    AddTextItem(document, value, item.StyleValueFields ?? styleText, defaultWidthPage);
                            }
                        }

                        // Applied after every field, not just the last one, because it sets
                        // SpaceAfter on whatever paragraph is currently last.
                        if (addSpaceAfter)
                            document.LastSection.LastParagraph.Format.SpaceAfter = 10;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException($"Error define page content in PDF file", ex);
            }
        }

        /// <summary>
        /// Define the content of the table to be inserted in the PDF file
        /// </summary>
        /// <param name="document">Document</param>
        /// <param name="fields">Details of the fields to be added to the table</param>
        private static void DefineTableContent(Document document, PDFFields fields)
        {
            try
            {
                Dictionary<string, string> textFields = fields.TextFields;

                if (fields.TitleFields != null)
                    document.LastSection.AddParagraph(fields.TitleFields, "Heading3");

                // The first dictionary entry is the header row. Its key fills the first column,
                // and its value, split on ';', gives the remaining column names. An empty
                // dictionary throws here and is logged.
                string[] _items = textFields.ElementAt(0).Value.Split(';');

                Table table = document.LastSection.AddTable();
                table.Borders.Width = 0.5;
                table.Rows.LeftIndent = "2cm";
                Column column = table.AddColumn($"{Unit.FromCentimeter(3)}");
                column.Format.Alignment = ParagraphAlignment.Center;

                for (int i = 0; i < _items.Length; i++)
                {
                    // The 11cm of data width is split evenly between the value columns. For
                    // example, 4 headers give columns of 2.75cm each after the fixed 3cm key
                    // column.
                    column = table.AddColumn($"{Unit.FromCentimeter(11.0 / _items.Length)}");
                    column.Format.Alignment = ParagraphAlignment.Center;
                }

                Row row = table.AddRow();
                row.Shading.Color = Color.FromCmyk(0, 0, 0, 17);
                row.Format.Font.Bold = true;
                Cell cell = row.Cells[0];
                cell.AddParagraph(textFields.ElementAt(0).Key);

                for (int i = 0; i < _items.Length; i++)
                {
                    cell = row.Cells[i + 1];
                    cell.AddParagraph($"{_items[i]}");
                }

                for (int i = 1; i < textFields.Count; i++)
                {
                    row = table.AddRow();
                    cell = row.Cells[0];
                    cell.VerticalAlignment = VerticalAlignment.Center;
                    cell.AddParagraph(textFields.ElementAt(i).Key);
                    string[] values = textFields.ElementAt(i).Value.Split(';');

                    // Rows with more values than there are header columns are cut off, and rows
                    // with fewer leave the trailing cells empty.
                    for (int j = 0; j < Math.Min(values.Length, _items.Length); j++)
                    {
                        cell = row.Cells[j + 1];
                        cell.Format.Alignment = ParagraphAlignment.Left;
                        // The 5-point margin keeps measured text inside the cell padding before
                        // wrapping.
                        cell.AddParagraph(AdjustIfTooWideToFitIn(document, ((float)table.Columns[j + 1].Width - 5), values[j], StyleNames.Normal));
                    }
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException($"Error define table content in PDF file", ex);
            }
        }

        /// <summary>
        /// Adjust the inserted word based on the width defined to fit in the cell
        /// </summary>
        /// <param name="document">Document</param>
        /// <param name="widthText">Cell width</param>
        /// <param name="text">Text of the word</param>
        /// <param name="style">Style of text of the word</param>
        /// <returns>Word adjusted based on width defined</returns>
        static string AdjustIfTooWideToFitIn(Document document, Unit widthText, string text, string style)
        {
            return MakeFit(document, text, widthText, style);
        }

        /// <summary>
        /// Returns whether the passed word does not fit in the width defined for the cell
        /// </summary>
        /// <param name="document">Document</param>
        /// <param name="word">Word to be inserted</param>
        /// <param name="width">width of the cell</param>
        /// <param name="style">Style of text of the word</param>
        /// <returns>Whether the word fits or not</returns>
        static bool TooWide(Document document, string word, Unit width, string style)
        {
            // Measures with the given style's font, so the size and weight used to break lines
            // match the style that is passed in.
            TextMeasurement textMeasurement = new(MeasureContext, document.Styles[style].Font.Clone());
            float printWidth = (float)textMeasurement.MeasureString(word).Width;
            return printWidth > width;
        }

        /// <summary>
        /// Adjust the characters of the World based on the width of the cell
        /// </summary>
        /// <param name="document">Document</param>
        /// <param name="word">Word to be inserted</param>
        /// <param name="width">width of the cell</param>
        /// <param name="style">Style of text of the word</param>
        /// <returns>Word with line breaks where it exceeds the width</returns>
        static string MakeFit(Document document, string word, Unit width, string style)
        {
            StringBuilder sb = new();
            string tmpString = string.Empty;

            foreach (char c in word)
            {
                // Breaks go in character by character, not at spaces, so words can be split in the
                // middle. Each test measures the whole growing line, so the cost grows with the
                // square of the line length.
                if (TooWide(document, tmpString + c, width, style))
                {
                    _ = sb.Append(tmpString);
                    // The '\r' the renderer sees inside the text acts as the forced line break
                    // between chunks that fit.
                    _ = sb.Append('\r');
                    tmpString = c.ToString();
                }
                else
                    tmpString += c;
            }

            _ = sb.Append(tmpString);
            return sb.ToString();
        }

        /// <summary>
        /// Method responsible for defining the matrix content
        /// </summary>
        /// <param name="document">Document</param>
        /// <param name="fields">Details of the fields to be added to the matrix</param>
        private static void DefineMatrixContent(Document document, PDFFields fields)
        {
            try
            {
                Dictionary<string, string> textFields = fields.TextFields;
                Table table = document.LastSection.AddTable();

                table.Borders.Width = 0.5;
                table.Rows.LeftIndent = "1cm";
                Column column = table.AddColumn($"{Unit.FromCentimeter(12)}");
                column.Format.Alignment = ParagraphAlignment.Center;

                // The dictionary must hold NumberOfColumns, ColumnHeader and RowHeader as its
                // first three entries, because the row loop below starts at index 3 by position. A
                // missing key throws and is logged.
                int columns = Convert.ToInt32(textFields["NumberOfColumns"]);

                for (int i = 0; i < columns; i++)
                {
                    column = table.AddColumn($"{Unit.FromMillimeter(5)}");
                    column.Format.Alignment = ParagraphAlignment.Center;
                    column.Format.Font.Size = 10;
                }

                Row row = table.AddRow();
                row.Format.Font.Bold = true;

                Cell cell = row.Cells[1];
                cell.AddParagraph(textFields["ColumnHeader"]);
                // The column header spans every numbered column. For example, with 8 columns, cell
                // 1 merges 7 cells to its right.
                cell.MergeRight = columns - 1;

                row = table.AddRow();
                cell = row.Cells[0];
                cell.AddParagraph(textFields["RowHeader"]);
                cell.Format.Font.Bold = true;
                for (int i = 1; i <= columns; i++)
                {
                    cell = row.Cells[i];
                    cell.AddParagraph(i.ToString());
                }

                // Entries after the first three are matrix rows. Their ';' lists hold 0-based
                // column indexes, which are compared to the 1-based labels shown in the header, so
                // "0" shades the column labelled 1.
                for (int i = 3; i < textFields.Count; i++)
                {
                    row = table.AddRow();
                    _ = row.Cells[0].AddParagraph(textFields.ElementAt(i).Key);
                    string values = textFields.ElementAt(i).Value;

                    // A null value leaves the row with no shaded cells.
                    if (values != null)
                    {
                        string[] _items = values.Split(';');

                        for (int j = 0; j < columns; j++)
                        {
                            if (_items.Contains(j.ToString()))
                                row.Cells[j + 1].Shading.Color = Color.FromCmyk(100, 55, 0, 0);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException("Error define matrix content in PDF file", ex);
            }
        }

        /// <summary>
        /// Inserts the word in the document
        /// </summary>
        /// <param name="document">Document</param>
        /// <param name="text">Word to be inserted</param>
        /// <param name="style">Style to use when inserting</param>
        /// <param name="widthPage">Total width</param>
        /// <param name="valueText">Second word to be inserted if word is a field (it adds similar to "field: value")</param>
        private static void AddTextItem(Document document, string text, string style, double widthPage, string valueText = null)
        {
            try
            {
                Paragraph par = document.LastSection.AddParagraph();
                par.Style = style;
                
                // The paragraph's own indent is taken away from the usable width, so the wrapped
                // text stays inside the right margin.
                double widthParagraph = widthPage - document.Styles[style].ParagraphFormat.LeftIndent.Point;
                
                if (valueText != null)
                {
                    par.AddFormattedText($"{text}: ", TextFormat.Bold);
                    // Wrapping is measured on the full "text: value" string so the first line
                    // leaves room for the bold label. The label and ": " are then cut off by
                    // length, since the bold label is added separately. This assumes no break
                    // falls inside the label.
                    par.AddText(AdjustIfTooWideToFitIn(document, widthParagraph - 10, $"{text}: {valueText}", StyleNames.Normal).Substring(text.Length + 2));
                }
                else
                {
                    par.AddText(AdjustIfTooWideToFitIn(document, widthParagraph, text, StyleNames.Normal));
                }
                // The trailing line break adds a blank line of spacing after every item.
                par.AddLineBreak();
            }
            catch (Exception ex)
            {
                logger.ErrorException("Error add text item in PDF file", ex);
            }
        }

        /// <summary>
        /// Wraps one section into a new page with the given title and appends it, returning false
        /// if any step throws, for example when the list is null.
        /// </summary>
        public bool AddContent(List<PDFPage> pdfPage, string title, PDFSection section)
        {
            try
            {
                PDFPage content = new()
                {
                    TitlePage = title,
                    SectionPage = []
                };

                content.SectionPage.Add(section);
                pdfPage.Add(content);

                return (true);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Same as the single-section overload, but copies each section in order. A null sections
        /// list makes it return false.
        /// </summary>
        public bool AddContent(List<PDFPage> pdfPage, string title, List<PDFSection> sections)
        {
            try
            {
                PDFPage content = new()
                {
                    TitlePage = title,
                    SectionPage = []
                };
                foreach (PDFSection section in sections)
                    content.SectionPage.Add(section);
                pdfPage.Add(content);

                return (true);
            }
            catch
            {
                return false;
            }
        }

        #endregion "Methods"

        #region "Members"

        private static readonly Logger logger = LogManager.GetLogger("Util.PDFManager");

        /// <summary>
        /// Graphics that text widths are measured with.
        /// </summary>
        private static readonly XGraphics MeasureContext = XGraphics.CreateMeasureContext(new XSize(2000, 2000), XGraphicsUnit.Point, XPageDirection.Downwards);
        #endregion "Members"

        /// <summary>
        /// PdfSharpCore's resolver over the installed fonts. A family that is not installed, such
        /// as the report's "Inter" on most machines, is drawn with DejaVu Sans (Debian package
        /// fonts-dejavu-core) or else Arial.
        /// </summary>
        private class ReportFontResolver : FontResolver
        {
            public ReportFontResolver()
            {
                NullIfFontNotFound = true;
            }

            public override FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
            {
                return base.ResolveTypeface(familyName, isBold, isItalic)
                    ?? base.ResolveTypeface("DejaVu Sans", isBold, isItalic)
                    ?? base.ResolveTypeface("Arial", isBold, isItalic);
            }
        }
    }

    /// <summary>
    /// Class that keeps the elements of the page structure in the PDF file (title, and one or more sections)
    /// </summary>
    public class PDFPage
    {
        /// <summary>
        /// Gets or sets title of the page
        /// </summary>
        public string TitlePage { get; set; }
        /// <summary>
        /// Gets or sets details of the sections to be added to the page
        /// </summary>
        public List<PDFSection> SectionPage { get; set; }
    }

    /// <summary>
    /// Class that keeps the details of the sections and fields of the page structure in the PDF file
    /// </summary>
    public class PDFSection
    {
        /// <summary>
        /// Gets or sets title of the section
        /// </summary>
        public string Subtitle { get; set; }
        /// <summary>
        /// Gets or sets a lista of fields to be added to the page
        /// </summary>
        public List<PDFFields> Fields { get; set; }
        /// <summary>
        /// Check if must change to a new page to add this section
        /// </summary>
        public bool IsPageBreak { get; set; }
        /// <summary>
        /// Check if must add a space after the section
        /// </summary>
        public bool AddSpaceAfter { get; set; }
    }

    /// <summary>
    /// Class that keeps the details of the fields of the page structure in the PDF file
    /// </summary>
    public class PDFFields
    {
        /// <summary>
        /// Gets or sets the title of the field
        /// </summary>
        public string TitleFields { get; set; }
        /// <summary>
        /// Gets or sets the style to use for the title of the field
        /// </summary>
        public string StyleTitleFields { get; set; }
        /// <summary>
        /// Gets or sets the dictionary containing the fields to be added to the page
        /// </summary>
        /// <example>KEY(field to be added): VALUE(field value)</example>
        /// <example>Dictionary<string, string> textFields</example>
        /// <example>-> { "property", "New F setting" }, { "currentValue", "50.00 Hz" }, { "newValue", "60.00 Hz" }</example>
        public Dictionary<string, string> TextFields { get; set; }
        /// <summary>
        /// Gets or sets the style to use for text fields
        /// </summary>
        public string StyleTextFields { get; set; }
        /// <summary>
        /// Gets or sets the list containing the fields to be added to the page 
        /// </summary>
        public List<string> ValueFields { get; set; }
        /// <summary>
        /// Gets or sets the style to use for value fields
        /// </summary>
        public string StyleValueFields { get; set; }
        /// <summary>
        /// Gets or sets whether the fields are to be displayed in a table
        /// </summary>
        public bool IsTable { get; set; }
        /// <summary>
        /// Gets or sets whether the fields are to be displayed in a matrix
        /// </summary>
        public bool IsMatrix { get; set; }
    }
}
