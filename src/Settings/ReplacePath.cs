/*
 * Pairs a source path with a destination path. Both are stored as given, with no checks, and can
 * be changed after construction.
 */
namespace EvsaNia.Settings
{
	internal class ReplacePath
	{
		private string _sourcePath;

		private string _destPath;

		public ReplacePath(string source, string dest)
		{
			this._sourcePath = source;
			this._destPath = dest;
		}

		public string sourcePath
		{
			get
			{
				return this._sourcePath;
			}
			set
			{
				this._sourcePath = value;
			}
		}

		public string destPath
		{
			get
			{
				return this._destPath;
			}
			set
			{
				this._destPath = value;
			}
		}
	}
}
