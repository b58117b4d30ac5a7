using TELTATRO.AppKit;

namespace TELTATRO.CatapultMdiEditorApi
{
	/// <summary>Imports again the sources that the import file open in the editor names.</summary>
	public class ProjectReimportThisFileCommand : Command { }
}
