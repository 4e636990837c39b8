using System;
using System.IO;
using ManagedServices;
using MaxWpfContent.RibbonIconCommands;
using Xunit;

namespace MaxWpfContent.Tests
{
    /// <summary>
    /// Jobs that run against the host's action tables; each test points the stand-in host at a
    /// folder of its own and registers its own tables.
    /// </summary>
    public class ActionItemTests : IDisposable
    {
        readonly string mRoot = Path.Combine(Path.GetTempPath(), "MaxWpfContentTests", Guid.NewGuid().ToString("N"));

        public ActionItemTests()
        {
            PathSDK.Root = mRoot;
            MaxActionItemResolver.Clear();
            MaxActionItemResolver.RegisterContext(1, "Main UI");
            MaxActionItemResolver.RegisterContext(2, "Track View");
            MaxActionItemResolver.RegisterActionItem(new MaxActionItem(5, 1, "Box", "Objects"));
            MaxActionItemResolver.RegisterActionItem(new MaxActionItem(6, 2, "Filter", "Track"));
            MaxActionItemResolver.RegisterActionItem(new MaxActionItem("Teapot", "Macros", 1, "Teapot"));
            MaxActionItemResolver.StoreActionItemProperties(5, 1,
                new ActionItemExtensionProperties { IconPath16 = "box_16", IconPath32 = "box_32" });
        }

        public void Dispose()
        {
            MaxActionItemResolver.Clear();
            PathSDK.Root = null;
            Directory.Delete(mRoot, true);
        }

        /// <summary>
        /// With overlay files present the overlay readers run into WPF (their error path shows a
        /// message box), which Mono lacks; so this covers the start-up join without them.
        /// </summary>
        [Fact]
        public void StartupNotificationAfterAssemblyMainPostsTheOverlay()
        {
            int posted = 0;
            EventHandler<EventArgs> count = (sender, e) => posted++;
            ProcessActionsOverlay.Instance.PostProcessOnActionsComplete += count;
            try
            {
                Main.AssemblyMain();
                Assert.Equal(0, posted);
                MaxNotificationListener.Raise(MaxNotificationCodes.MaxStartup);
                Assert.Equal(1, posted);
                Assert.True(ProcessActionsOverlay.Instance.IsPostProcessComplete);
            }
            finally
            {
                ProcessActionsOverlay.Instance.PostProcessOnActionsComplete -= count;
            }
        }

        [Fact]
        public void CompleteIconListHasARowPerActionOfEachContext()
        {
            new GenerateCompleteIconList().Execute(null);

            string[] rows = File.ReadAllLines(Path.Combine(PathSDK.GetUiWritePath(), "complete_icon.csv"));
            Assert.Equal(new[]
            {
                "Action,Category,Standard Icon Name,Large Icon Name",
                "\"Box\",\"Objects\",box_16,box_32",
                "\"Teapot\",\"Macros\",,",
                "\"Filter\",\"Track\",,",
            }, rows);
        }
    }
}
