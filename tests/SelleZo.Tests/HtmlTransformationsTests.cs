/*
 * Tests the HTML transformations. An image export transformation replaces data URI image sources
 * with what its ApplyCore returns and keeps other sources. DataUri parses and formats as shown,
 * and loading a null body gives an empty document.
 */
using System.Collections.Generic;
using SelleZo.Sequence.Html.Transformations;
using Xunit;

namespace SelleZo.Tests
{
    public class HtmlTransformationsTests
    {
        sealed class ContentIdExport : Base64ImageExportTransformation
        {
            public readonly List<DataUri> Exported = new List<DataUri>();

            /// <summary>
            /// Numbers exports from 1 in the order the document offers them. The count is read
            /// after the add, so the first image becomes cid:image1.
            /// </summary>
            protected override string ApplyCore(DataUri dataUri, HtmlTransformationContext context)
            {
                Exported.Add(dataUri);
                return "cid:image" + Exported.Count;
            }
        }

        [Fact]
        public void EmbeddedImagesAreExportedAndOtherSourcesKept()
        {
            var document = HtmlDocument.LoadFromString(
                "<p><img src=\"data:image/png;base64,iVBORw0=\"><img src=\"http://localhost/a.png\"><img src=\"data:,plain\"></p>");
            var export = new ContentIdExport();

            document.ApplyTransformations(export);

            // The remote image never reaches ApplyCore, so the third image, the second data URI,
            // becomes cid:image2.
            Assert.Equal("<p><img src=\"cid:image1\"><img src=\"http://localhost/a.png\"><img src=\"cid:image2\"></p>", document.ToString());
            Assert.Equal("image/png", export.Exported[0].MediaType);
            Assert.True(export.Exported[0].IsBase64);
            Assert.Equal("iVBORw0=", export.Exported[0].Data);
            // data:,plain has neither a media type nor a base64 marker, which gives an empty
            // MediaType.
            Assert.Equal("", export.Exported[1].MediaType);
            Assert.False(export.Exported[1].IsBase64);
        }

        [Fact]
        public void DataUriParsingRefusesWhatIsNotOne()
        {
            DataUri uri;
            Assert.False(DataUri.TryParse("http://localhost/a.png", out uri));
            // There is no comma after the header and so no data part, which makes the parse fail.
            Assert.False(DataUri.TryParse("data:image/png;base64", out uri));
            Assert.False(DataUri.TryParse(" ", out uri));
            // The data starts after the first comma, so later commas stay in the data and the
            // charset parameter stays in MediaType.
            Assert.True(DataUri.TryParse("data:text/plain;charset=utf-8,a,b", out uri));
            Assert.Equal("text/plain;charset=utf-8", uri.MediaType);
            Assert.Equal("a,b", uri.Data);
            Assert.Equal("data:image/gif;base64,AQI=", new DataUri("image/gif", new byte[] { 1, 2 }).ToString());
        }

        [Fact]
        public void AnEmptyBodyGivesAnEmptyDocument()
        {
            var document = HtmlDocument.LoadFromString(null);
            // SelectNodes gives an empty collection here, not null.
            Assert.Equal(0, document.DocumentNode.SelectNodes("//img").Count);
            Assert.Null(document.DocumentNode.SelectSingleNode("//img"));
        }
    }
}
