// Stand-in for BepInEx.Core: the plugin attribute and the plugin base class, whose Info the loader fills.
using System;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// Arguments are dropped, unlike BepInEx, which keeps them.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version)
        {
        }
    }

    public class PluginInfo
    {
        public string Location { get; internal set; }
    }

    public class BaseUnityPlugin : MonoBehaviour
    {
        public BaseUnityPlugin()
        {
            Info = new PluginInfo { Location = GetType().Assembly.Location };
        }

        public PluginInfo Info { get; }
    }
}
