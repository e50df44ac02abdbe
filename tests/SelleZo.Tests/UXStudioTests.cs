using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Hosting;
using SelleZo.Sequence.Forms.Design.UIGeneration;
using SelleZo.Sequence.UXStudio.DataModel;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// The form studio (077): the data model toolbox asks its image handler for each UI generator's
	/// icon by the generator's id, kind and compatibility; the handler finds the generator in the UI
	/// generation (048), reads the generator's bitmap from the site and sends it as PNG. The handler
	/// runs in a site of its own (the bitmap's path is mapped in the site). Mono's toolbox items have
	/// no bitmaps, so the icons of the generated controls' types can't be shown here.
	/// </summary>
	public class UXStudioTests
	{
		[Fact]
		public void ImageHandlerSendsTheGeneratorsBitmapAsPng()
		{
			IQueryUIGeneratorInfo form = UIGenerationMetadataProviderFactory.GetProvider("V8").GetQueryGenerators().First(g => g.DisplayName == "Responsive Read-only Form");
			string site = Path.Combine(Path.GetTempPath(), "sz-uxstudio-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(site, "bin"));
			string bin = Path.GetDirectoryName(typeof(UXStudioProbe).Assembly.Location);
			foreach (string file in Directory.GetFiles(bin, "*.dll"))
				File.Copy(file, Path.Combine(site, "bin", Path.GetFileName(file)));
			string bitmapFile = Path.Combine(site, form.BitmapPath.Substring(2).Replace('/', Path.DirectorySeparatorChar));
			Directory.CreateDirectory(Path.GetDirectoryName(bitmapFile));
			using (var bitmap = new Bitmap(5, 3))
			{
				bitmap.Save(bitmapFile, ImageFormat.Bmp);
			}

			var probe = (UXStudioProbe)ApplicationHost.CreateApplicationHost(typeof(UXStudioProbe), "/", site);
			try
			{
				byte[] icon = probe.RequestIcon("generatorId=" + form.Id + "&type=query&compatibility=V8");

				Assert.Equal("image/png", probe.ContentType);
				using (var image = new Bitmap(new MemoryStream(icon)))
				{
					Assert.Equal(ImageFormat.Png.Guid, image.RawFormat.Guid);
					Assert.Equal(new Size(5, 3), image.Size);
				}
			}
			finally
			{
				probe.Unload();
				Directory.Delete(site, true);
			}
		}
	}

	/// <summary>Runs in the site's domain: one request of the image handler, its response's bytes kept.</summary>
	public sealed class UXStudioProbe : MarshalByRefObject
	{
		public string ContentType { get; private set; }

		public byte[] RequestIcon(string query)
		{
			var request = new IconRequest(query);
			var context = new HttpContext(request);
			new UIGeneratorImageHandler().ProcessRequest(context);
			context.Response.Flush();
			ContentType = context.Response.ContentType;
			return request.Body.ToArray();
		}

		public void Unload()
		{
			HttpRuntime.UnloadAppDomain();
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}

		sealed class IconRequest : SimpleWorkerRequest
		{
			public readonly MemoryStream Body = new MemoryStream();

			public IconRequest(string query)
				: base("UIGeneratorImage.ashx", query, TextWriter.Null)
			{
			}

			public override void SendResponseFromMemory(byte[] data, int length)
			{
				Body.Write(data, 0, length);
			}
		}
	}
}
