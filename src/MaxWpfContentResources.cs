/*
 * Loads this assembly's XAML resource dictionary on first use; other classes read localized
 * strings from it by key.
 */
using System;
using System.Reflection; //Needed to work with Assembly class
using System.Windows;

namespace MaxWpfContent
{
    abstract class MaxWpfContentResources
    {
        public static ResourceDictionary Resources { get; private set; } 

        static MaxWpfContentResources()
        {
            //Get the assembly name
            string assemblyName = typeof(MaxWpfContentResources).Assembly.GetName().Name;

            // Built from the assembly name so the path tracks any renaming.
            Uri uri = new Uri("/" + assemblyName + ";component" + "/Resources/AssemblyResources.xaml", UriKind.Relative);
            Resources = (ResourceDictionary)Application.LoadComponent(uri);
        }
    }
}
