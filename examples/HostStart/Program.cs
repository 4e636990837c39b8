// Host start example: does the host application's part for MaxWpfContent through the stand-ins in stubs/.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using ManagedServices;
using ManagedServices.ViewportTabs;
using ManagedServices.Workspaces;
using SceneExplorer;
using UiViewModels.Actions;

namespace HostStart
{
    static class Program
    {
        const uint ContextId = 1;

        // Registered actions: the action and its item in the host's action table.
        static readonly List<KeyValuePair<ICuiAction, MaxActionItem>> sRegistered = new List<KeyValuePair<ICuiAction, MaxActionItem>>();

        // Usage: HostStart <root folder> [<internal action text or action text> [<parameter>]]
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: HostStart <root folder> [<internal action text or action text> [<parameter>]]");
                return 2;
            }
            PathSDK.Root = args[0];
            // One application for the whole run; it ends as the host's main window closes.
            Application application = new Application();
            SeedHostState();

            // Load the plug-in, hand its action items to the host's action table, then finish
            // start-up (this posts the actions overlay onto the registered items).
            MaxWpfContent.Main.AssemblyMain();
            MaxActionItemResolver.RegisterContext(ContextId, "MaxWpfContent");
            foreach (ICuiAction action in CollectActions(typeof(MaxWpfContent.Main).Assembly))
                Register(action);
            MenuManager.Instance = new MenuManager(CreateMainMenu(), null);
            MaxNotificationListener.Raise(MaxNotificationCodes.MaxStartup);

            foreach (ICuiAction action in sRegistered.Select(r => r.Key))
                Console.WriteLine(action.InternalCategory + "\t" + action.InternalActionText + "\t" + action.ActionText);

            // The chosen action: the one an action text names, else the one with that internal text.
            ICuiAction chosen = args.Length < 2 ? null : sRegistered.Select(r => r.Key).FirstOrDefault(a => a.ActionText == args[1])
                ?? sRegistered.Select(r => r.Key).First(a => a.InternalActionText == args[1]);

            // The host's main window comes first, and the run goes on until it is closed; while
            // it is closing, shutdown is raised, so the ribbon and each shown content are still
            // there. As the host brings back the ribbon it showed last, the ribbon is shown next;
            // then the chosen action runs (a dockable one through its item, which shows its content).
            application.ShutdownMode = ShutdownMode.OnMainWindowClose;
            application.Startup += (sender, e) =>
            {
                Window host = new Window { Title = "Host" };
                application.MainWindow = host;
                host.Closing += (window, closing) => Shutdown();
                host.Show();
                MaxWpfContent.ShowHideRibbonCommand.GetInstanceOfAction().Execute(null);
                if (chosen is ICuiDockableContent)
                    sRegistered.First(r => r.Key == chosen).Value.Execute();
                else if (chosen != null)
                    ((ICommand)chosen).Execute(args.Length > 2 ? args[2] : null);
            };
            return application.Run();
        }

        // The host's state that the jobs compute from.
        static void SeedHostState()
        {
            // One workspace, which the host makes the active one.
            WorkspaceSynch.AddHostWorkspace("Default", "Default");
            // The primary screen as the one visible view panel, and two viewport layouts.
            System.Drawing.Rectangle screen = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
            AppSDK.VisibleViewPanelScreenPositions.Add(new Rect(screen.X, screen.Y, screen.Width, screen.Height));
            ViewportSynch.Layouts.Add("Single View");
            ViewportSynch.Layouts.Add("Four Views");

            // The scene: a group of two boxes, one of them selected, and a sphere; a selection set
            // "Boxes" holds the two boxes.
            SceneNode group = Scene.AddNode("Group001", RegisteredObjectType.Helper, null);
            SceneNode box001 = Scene.AddNode("Box001", RegisteredObjectType.Geometry, group);
            SceneNode box002 = Scene.AddNode("Box002", RegisteredObjectType.Geometry, group);
            Scene.AddNode("Sphere001", RegisteredObjectType.Geometry, null);
            Scene.Select(new[] { box001 });
            Scene.AddSelectionSet("Boxes", new[] { box001, box002 });

            // One scene explorer view: the Name column, the menu and the find, selection and
            // display tool bars, with editing and selection sync on.
            var view = new SceneExplorerConfiguration { Name = "Scene Explorer", MenuShown = true, EditingEnabled = true, SyncSelection = true };
            view.FindToolBar.Visible = view.SelectionToolBar.Visible = view.DisplayToolBar.Visible = true;
            view.VisibleColumns.Add(new ColumnConfiguration { FieldName = NameProperty.GetName(), VisibleWidth = 200 });
            ConfigurationManager.Instance.Configurations.Add(view);
        }

        // A main menu of one submenu: the first three registered actions, a separator, two more.
        static Menu CreateMainMenu()
        {
            Menu items = new Menu();
            foreach (MaxActionItem actionItem in sRegistered.Take(3).Select(r => r.Value))
                items.AddItem(new MenuItem { ActionItem = actionItem });
            items.AddItem(new MenuItem { IsSeparator = true });
            foreach (MaxActionItem actionItem in sRegistered.Skip(3).Take(2).Select(r => r.Value))
                items.AddItem(new MenuItem { ActionItem = actionItem });
            Menu mainMenu = new Menu();
            mainMenu.AddItem(new MenuItem { Title = "MaxWpfContent", SubMenu = items });
            return mainMenu;
        }

        static void Register(ICuiAction action)
        {
            try
            {
                sRegistered.Add(new KeyValuePair<ICuiAction, MaxActionItem>(action, MaxActionItemResolver.RegisterCuiAction(ContextId, action)));
            }
            catch (ArgumentException e)
            {
                // The table keeps one action per identity, as the host's does.
                Console.Error.WriteLine(action.GetType().Name + " left out: " + e.Message);
            }
        }

        static void Shutdown()
        {
            MaxNotificationListener.Raise(MaxNotificationCodes.MaxShutdown);
            MaxNotificationListener.Raise(MaxInternalNotificationCodes.WriteActionsOverlayFile);
        }

        // Every concrete ICuiAction type (from GetInstanceOfAction, else its parameterless
        // constructor) that no ICuiActionCreator makes, then what each creator returns; a
        // creator's Instance is used where it has one, and the actions it announces later
        // through ActionItemCreated are registered too.
        static List<ICuiAction> CollectActions(Assembly assembly)
        {
            Type[] types = assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters).ToArray();
            List<ICuiAction> created = new List<ICuiAction>();
            foreach (Type type in types.Where(t => typeof(ICuiActionCreator).IsAssignableFrom(t)))
            {
                PropertyInfo instance = type.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static);
                object creator = instance != null ? instance.GetValue(null) : Activator.CreateInstance(type, true);
                EventInfo announced = type.GetEvent("ActionItemCreated");
                if (announced != null)
                    announced.AddEventHandler(creator, new EventHandler<ActionItemEventArgs>((sender, e) => Register(e.Action)));
                created.AddRange(((ICuiActionCreator)creator).BatchCreateActionItems());
            }

            // The ribbon builder comes first: the horizontal builder, from another version, has
            // the same identity, and the ribbon commands resolve this one.
            List<ICuiAction> actions = new List<ICuiAction>();
            BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic;
            foreach (Type type in types.Where(t => typeof(ICuiAction).IsAssignableFrom(t) && !created.Any(a => a.GetType() == t))
                .OrderBy(t => t != typeof(MaxWpfContent.MaxRibbonUserControlBuilder)))
            {
                MethodInfo getInstance = type.GetMethod("GetInstanceOfAction", flags | BindingFlags.Static, null, Type.EmptyTypes, null);
                if (getInstance != null)
                    actions.Add((ICuiAction)getInstance.Invoke(null, null));
                else if (type.GetConstructor(flags | BindingFlags.Instance, null, Type.EmptyTypes, null) != null)
                    actions.Add((ICuiAction)Activator.CreateInstance(type, true));
            }
            // GetInstanceOfAction returns null, e.g. for the ribbon when ribbon support is off.
            return actions.Concat(created).Where(a => a != null).ToList();
        }
    }
}
