/*
 * Parses a XAML resource dictionary from an application resource stream and merges it into an
 * owner ResourceDictionary, replacing whatever dictionary this loader merged before.
 * LoadDefaultTheme reads a marker entry in the owner and skips loading when the marker already
 * records the default path. LoadTheme unmerges the old dictionary, adds or removes that marker,
 * then parses and merges the new one under a lock. The handler runs after loading, or at once when
 * the default is already present.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using System.IO;
using System.Windows.Resources;
using System.Xml;

namespace Dalravia.Charts
{
    /// <summary>
    /// Provides functionality to load theme xaml resources into a chart.
    /// </summary>
    internal class ThemeLoader
    {
        /// <summary>
        /// Holds the dictionary this loader last merged, so the next LoadTheme can clear and
        /// unmerge it.
        /// </summary>
        internal ResourceDictionary ThemeResources { get; set; }

        private const String DALRAVIA_DEFAULT_THEME = "DalraviaDefaultTheme";
        private const String DALRAVIA_DEFAULT_THEME_PATH = "/Dalravia.Charts;component/generic.DefaultTheme.xaml";

        /// <summary>
        /// Static, so parsing and merging are serialized across every ThemeLoader instance.
        /// </summary>
        private static Object _resourceLock = new Object();

        internal ThemeLoader(bool preLoadDefault = false)
        {
        }

        internal void LoadDefaultTheme(ResourceDictionary ownerDictionary, Action loadedHandler)
        {
            // The marker must exist and hold exactly the default path; any other value counts as
            // absent and triggers a reload.
            if (!IsKeyInResource(ownerDictionary))
            {
                LoadTheme(null, ownerDictionary, loadedHandler);
            }
            else if (loadedHandler != null)
            {
                loadedHandler();
            }
        }

        internal void LoadTheme(Uri themeUri, ResourceDictionary ownerDictionary, Action loadedHandler = null)
        {
            if (ThemeResources != null)
            {
                // The old dictionary is emptied even when no owner is given, so its resources
                // vanish from any place it is still merged.
                ThemeResources.Clear();
                if (ownerDictionary != null)
                {
                    ownerDictionary.MergedDictionaries.Remove(ThemeResources);
                }
            }


            if (themeUri == null)
            {
                // A null URI selects the default theme, and the marker is added only if the owner
                // lacks that key.
                themeUri = new Uri(DALRAVIA_DEFAULT_THEME_PATH, UriKind.RelativeOrAbsolute);

                if (ownerDictionary != null)
                {
                    AddKeyToResource(ownerDictionary);
                }
            }
            else if (ownerDictionary != null)
            {
                // Another theme replaces the default one, so the next LoadDefaultTheme call reloads it.
                ownerDictionary.Remove(DALRAVIA_DEFAULT_THEME);
            }

            lock (_resourceLock)
            {
                LoadThemeResources(themeUri, ownerDictionary, loadedHandler);
            }
        }

        private void LoadThemeResources(Uri themeUri, ResourceDictionary ownerDictionary, Action loadedHandler)
        {
            System.Windows.Resources.StreamResourceInfo resourceInfo = Application.GetResourceStream(themeUri);

            // When no stream info comes back, ThemeResources keeps the old, already cleared
            // dictionary, nothing new is merged, and the handler still runs.
            if (resourceInfo != null)
            {
                ThemeResources = LoadThemeResourcesFromStream(resourceInfo.Stream, ownerDictionary);
            }

            if (loadedHandler != null) loadedHandler();
        }

        private static bool OwnerContainsKey(ResourceDictionary ownerDictionary)
        {
            return ownerDictionary.Contains(DALRAVIA_DEFAULT_THEME);
        }

        private bool IsKeyInResource(ResourceDictionary ownerDictionary)
        {
            // If the key exists with another value, AddKeyToResource later leaves that value
            // unchanged, so this check keeps failing.
            return ownerDictionary != null && OwnerContainsKey(ownerDictionary) && ownerDictionary[DALRAVIA_DEFAULT_THEME].ToString() == DALRAVIA_DEFAULT_THEME_PATH;
        }

        private void AddKeyToResource(ResourceDictionary ownerDictionary)
        {
            if (ownerDictionary != null && !OwnerContainsKey(ownerDictionary))
            {
                ownerDictionary.Add(DALRAVIA_DEFAULT_THEME, DALRAVIA_DEFAULT_THEME_PATH);
            }
        }

        private ResourceDictionary LoadThemeResourcesFromStream(Stream resourceStream, ResourceDictionary ownerDictionary)
        {
            ResourceDictionary resourceDictionary = null;
            // Disposes the stream once parsing and merging finish, even if either throws.
            using (resourceStream)
            {
                resourceDictionary = LoadResourceDictionary(resourceStream);
                if (ownerDictionary != null)
                {
                    ownerDictionary.MergedDictionaries.Add(resourceDictionary);
                }
            }
            return resourceDictionary;
        }

        private ResourceDictionary LoadResourceDictionary(Stream resourceStream)
        {
            // The as-cast yields null when the XAML root is not a ResourceDictionary.
            return XamlReader.Load(XmlReader.Create(resourceStream)) as ResourceDictionary;
        }
    }
}
