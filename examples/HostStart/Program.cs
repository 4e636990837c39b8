// Host start example: does the host application's part for MaxWpfContent through the stand-ins in stubs/.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using ManagedServices;
using UiViewModels.Actions;

namespace HostStart
{
    static class Program
    {
        const uint ContextId = 1;

        // Usage: HostStart <root folder> [<internal action text> [<parameter>]]
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: HostStart <root folder> [<internal action text> [<parameter>]]");
                return 2;
            }
            PathSDK.Root = args[0];

            // Load the plug-in, then finish start-up (this posts the actions overlay).
            MaxWpfContent.Main.AssemblyMain();
            MaxNotificationListener.Raise(MaxNotificationCodes.MaxStartup);

            // Collect the action items and hand them to the host's action table.
            List<ICuiAction> actions = CollectActions(typeof(MaxWpfContent.Main).Assembly);
            MaxActionItemResolver.RegisterContext(ContextId, "MaxWpfContent");
            foreach (ICuiAction action in actions.ToList())
            {
                try
                {
                    MaxActionItemResolver.RegisterCuiAction(ContextId, action);
                }
                catch (Exception e)
                {
                    // One failing action does not stop the host: a type that only its creator
                    // sets up, such as a scene explorer builder without its view, is left out.
                    Console.Error.WriteLine(action.GetType().Name + " left out: " + e.Message);
                    actions.Remove(action);
                }
            }
            foreach (ICuiAction action in actions)
                Console.WriteLine(action.InternalCategory + "\t" + action.InternalActionText);

            // Run the chosen action, or dock its content in a window.
            if (args.Length > 1)
            {
                ICuiAction chosen = actions.First(a => a.InternalActionText == args[1]);
                if (chosen is ICuiDockableContent)
                    ShowDocked((ICuiDockableContent)chosen);
                else
                    ((ICommand)chosen).Execute(args.Length > 2 ? args[2] : null);
            }

            // Shut down as the host does.
            MaxNotificationListener.Raise(MaxNotificationCodes.MaxShutdown);
            MaxNotificationListener.Raise(MaxInternalNotificationCodes.WriteActionsOverlayFile);
            return 0;
        }

        // Docks the content in a window and runs the dispatcher until the window closes.
        static void ShowDocked(ICuiDockableContent dockable)
        {
            Window window = new Window { Title = dockable.WindowTitle, Content = dockable.CreateDockableContent() };
            new Application().Run(window);
        }

        // Every concrete ICuiAction type (from GetInstanceOfAction, else its parameterless
        // constructor), plus what every ICuiActionCreator returns.
        static List<ICuiAction> CollectActions(Assembly assembly)
        {
            List<ICuiAction> actions = new List<ICuiAction>();
            Type[] types = assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters).ToArray();
            foreach (Type type in types.Where(t => typeof(ICuiAction).IsAssignableFrom(t)))
            {
                BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic;
                MethodInfo getInstance = type.GetMethod("GetInstanceOfAction", flags | BindingFlags.Static, null, Type.EmptyTypes, null);
                if (getInstance != null)
                    actions.Add((ICuiAction)getInstance.Invoke(null, null));
                else if (type.GetConstructor(flags | BindingFlags.Instance, null, Type.EmptyTypes, null) != null)
                    actions.Add((ICuiAction)Activator.CreateInstance(type, true));
            }
            foreach (Type type in types.Where(t => typeof(ICuiActionCreator).IsAssignableFrom(t)))
                actions.AddRange(((ICuiActionCreator)Activator.CreateInstance(type, true)).BatchCreateActionItems());
            // GetInstanceOfAction returns null, e.g. for the ribbon when ribbon support is off.
            return actions.Where(a => a != null).ToList();
        }
    }
}
