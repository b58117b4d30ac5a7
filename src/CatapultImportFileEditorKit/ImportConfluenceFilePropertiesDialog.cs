/*
 * A properties dialog with no members of its own beyond an empty constructor, so all its behaviour
 * comes from PropertiesDialog.
 */
using System.Windows.Forms;
using TELTATRO.AppKit;

namespace TELTATRO.CatapultImportFileEditorKit {
	public class ImportConfluenceFilePropertiesDialog : PropertiesDialog {

		public ImportConfluenceFilePropertiesDialog() {
		}
	}
}
