using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.CatapultImportUserInterfaceKit;
using TELTATRO.CatapultProjectKit;
using TELTATRO.CoreKit;

namespace TELTATRO.CatapultProjectImportUserInterfaceKit
{
	/// <summary>
	/// Imports the Content/ files of another project (the import file's .flprj) into the same folders of this one,
	/// but for the topics that the condition tag expression excludes and the files in ExcludedFiles.
	/// </summary>
	public class ImporterController : ImporterControllerBase
	{
		public ImporterController(IWin32Window owner, CatapultImportFile importDocument, CatapultProject project, UrlList sourceFiles,
			List<UrlTimeStamp> outputFiles, Url realTargetFolder, IUrl tempFolder, Url tempTargetFolder) : base(owner)
		{
		}

		private CatapultImportCatapultProjectFile ImportFile { get { return (CatapultImportCatapultProjectFile)ImportDocument; } }

		/// <summary>Adds the files of the last import that are gone from this project to ExcludedFiles, then imports.</summary>
		public override async Task ImportAsync()
		{
			UrlList excluded = ImportFile.ExcludedFiles;
			foreach (UrlTimeStamp made in ImportFile.GeneratedFiles.Where(g => !g.Url.DoesFileExist()))
				excluded.AddUnique(made.Url);
			ImportFile.ExcludedFiles = excluded;
			await base.ImportAsync();
		}

		protected override void Convert()
		{
			Url source = ImportFile.Files.FirstOrDefault();
			Url content = source?.ToFolder().AddFolder("Content");
			if (content == null || !content.DoesDirectoryExist())
				return;
			UrlList excluded = ImportFile.ExcludedFiles;
			foreach (Url file in FileSystem.Shared.CollectFiles(content, new StringList { "*" }, FileTreeOperation.TreeFilesAndFolders, HiddenAttributeOperation.DontReportHidden))
			{
				Url target = RealTargetFolder.AddFolder("Content").AddFile(file.MakeRelativeTo(content));
				if (!excluded.Contains(target) && Includes(ImportFile.ConditionTagExpression, ConditionsOf(file)))
					File.Copy(file.ToFileSystemPath(), TempPathOf(target), true);
			}
		}

		/// <summary>The condition tags of a topic: the comma-separated conditions (or MadCap:conditions) attribute of its root element.</summary>
		public static StringList ConditionsOf(Url file)
		{
			if (CatapultImportHtmlFile.HtmlExtensions.Contains(file.GetExtension()))
				using (XmlReader reader = XmlReader.Create(file.ToFileSystemPath(), new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore }))
				{
					reader.MoveToContent();
					while (reader.MoveToNextAttribute())
						if (reader.LocalName == "conditions")
							return new StringList(reader.Value.Split(',').Select(t => t.Trim()).Where(t => t.Length > 0));
				}
			return new StringList();
		}

		/// <summary>
		/// Whether a file with these tags is imported under an expression such as "include[A or B] exclude[C]" (tags apart
		/// by spaces or "or"): not if it has an excluded tag, nor if it has tags and none is included; untagged files are.
		/// </summary>
		public static bool Includes(string expression, StringList tags)
		{
			StringList include = TagsIn(expression, "include");
			return !tags.Intersect(TagsIn(expression, "exclude")).Any() && (include.Count == 0 || tags.Count == 0 || tags.Intersect(include).Any());
		}

		private static StringList TagsIn(string expression, string kind)
		{
			string tags = Regex.Match(expression ?? "", kind + @"\[([^\]]*)\]").Groups[1].Value;
			return new StringList(tags.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Where(t => t != "or"));
		}
	}
}
