using Xunit;

namespace COFEE.Tests
{
	/// <summary>
	/// The tests share the program's run-time folder and ToolManager, so they run one at a time.
	/// </summary>
	[CollectionDefinition("App")]
	public class AppCollection : ICollectionFixture<AppFixture>
	{
	}
}
