using System;
using System.Collections.Generic;
using System.IO;
using MU320Configurator.Util;
using PdfSharpCore.Pdf.IO;
using Xunit;

namespace MU320Configurator.Tests.Util
{
    public class PDFManagerTests
    {
        /// <summary>
        /// The configuration report: a page of text fields, a table and a matrix, written as a
        /// PDF with a cover, the contents and the page.
        /// </summary>
        [Fact]
        public void ReportIsWrittenFromASectionList()
        {
            var manager = new PDFManager();
            var pages = new List<PDFPage>();
            var sections = new List<PDFSection>
            {
                new PDFSection
                {
                    Subtitle = "Time Source",
                    AddSpaceAfter = true,
                    Fields = new List<PDFFields>
                    {
                        new PDFFields { TitleFields = "Timezone", TextFields = new Dictionary<string, string> { { "Mode", "Manual" }, { "UTC", "-3" } } },
                        new PDFFields { IsTable = true, TextFields = new Dictionary<string, string> { { "Input", "Label;Debounce" }, { "Ind1", "Breaker closed;10 ms" } } },
                        new PDFFields { IsMatrix = true, TextFields = new Dictionary<string, string> { { "NumberOfColumns", "4" }, { "ColumnHeader", "Outputs" }, { "RowHeader", "Inputs" }, { "Ind1", "0;2" } } }
                    }
                }
            };
            Assert.True(manager.AddContent(pages, "IED", sections));
            string file = Path.Combine(Path.GetTempPath(), "report-" + Guid.NewGuid().ToString("N") + ".pdf");

            try
            {
                Assert.True(manager.Save(file, pages, 6.2m));

                using var document = PdfReader.Open(file, PdfDocumentOpenMode.ReadOnly);
                Assert.Equal(3, document.PageCount);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
