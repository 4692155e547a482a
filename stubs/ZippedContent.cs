// Stand-in for the third-party XnaContentZipper: a ContentManager that reads its assets from the zip
// file it is given. Its RootDirectory is the folder the data folder lies in, beside the executable.
using System;
using System.IO;
using System.IO.Compression;
using Microsoft.Xna.Framework.Content;

namespace XnaContentZipper
{
	public class ZippedContent : ContentManager
	{
		readonly string _zipPath;

		public ZippedContent(string zipPath, IServiceProvider services) : base(services, AppContext.BaseDirectory)
		{
			_zipPath = Path.Combine(RootDirectory, zipPath.Replace('\\', Path.DirectorySeparatorChar));
		}

		/// <summary>
		/// Opens "&lt;asset&gt;.xnb" from the zip, copied to memory so the archive can be closed.
		/// </summary>
		protected override Stream OpenStream(string assetName)
		{
			using (ZipArchive zip = ZipFile.OpenRead(_zipPath))
			{
				ZipArchiveEntry entry = zip.GetEntry(assetName.Replace('\\', '/') + ".xnb");
				if (entry == null)
					throw new ContentLoadException("Asset not found in " + _zipPath + ": " + assetName);
				MemoryStream copy = new MemoryStream();
				using (Stream s = entry.Open())
					s.CopyTo(copy);
				copy.Position = 0;
				return copy;
			}
		}
	}
}
