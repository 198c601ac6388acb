using GatewayProxy.Interface;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;

namespace GatewayProxy
{
    public static class TaskFactory
    {
        private static Dictionary<string, Type> typesDirc;

        /// <summary>
        /// Every type in this assembly whose simple name ends in "Task" is registered by that name.
        /// Two such names in different namespaces make Add throw and break the type initializer.
        /// </summary>
        static TaskFactory()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            Type[] types = assembly.GetTypes();
            typesDirc = new Dictionary<string, Type>();
            foreach (Type type in types)
            {
                if (type.Name.EndsWith("Task"))
                {
                    typesDirc.Add(type.Name, type);
                }
            }
        }

        /// <summary>
        /// TaskType.DownloadResource resolves to "DownloadResourceTask"; an unregistered name throws
        /// KeyNotFoundException. The caller's table gets TaskType and ServiceUrl added, so reusing
        /// a table throws on the duplicate key. NonPublic lets internal constructors be invoked.
        /// </summary>
        public static Task BuildTask(Hashtable paramTable, TaskType taskType, string url)
        {
            paramTable.Add("TaskType", taskType);
            paramTable.Add("ServiceUrl", url);
            Task task = (Task)Activator.CreateInstance(typesDirc[taskType.ToString() + "Task"], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.CreateInstance, null, new object[] { paramTable }, null);

            return task;
        }
    }
}
