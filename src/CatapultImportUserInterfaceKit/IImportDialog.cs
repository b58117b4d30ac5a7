using TELTATRO.CommonInterfacesKit;
using TELTATRO.CoreKit;

namespace TELTATRO.CatapultImportUserInterfaceKit
{
	/// <summary>The properties dialog of an import whose sources have styles: what the shared pages ask of it.</summary>
	public interface IImportDialog
	{
		UrlList CollectStylesheets();

		/// <summary>Reads the sources now listed into the Importer.</summary>
		bool ScanSourceFiles();

		IImporter Importer { get; }
	}

	/// <summary>An importer that has read its sources: the styles they use, by kind ("paragraph", "character", "xref").</summary>
	public interface IStyleScanner
	{
		StringList GetStyles(string kind);
	}
}
