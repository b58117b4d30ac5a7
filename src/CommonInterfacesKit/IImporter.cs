using System.Threading.Tasks;

namespace TELTATRO.CommonInterfacesKit
{
	/// <summary>Imports source files into a project.</summary>
	public interface IImporter
	{
		Task ImportAsync();
	}
}
