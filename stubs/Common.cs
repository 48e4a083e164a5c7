// Stand-in for the host's Common library (service registry, helpers, command base); the host is not available here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace Common.Base
{
    /// <summary>
    /// Base of every add-in's service pool: all pools share one registry of host services.
    /// </summary>
    public class AppPoolBase
    {
        private static readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        /// <summary>
        /// The host (here the example program) registers each service under its contract.
        /// </summary>
        public static void AddService<T>(T service)
        {
            services[typeof(T)] = service;
        }

        public T FindService<T>()
        {
            object service;
            return services.TryGetValue(typeof(T), out service) ? (T)service : default(T);
        }
    }

    public static class CommonFun
    {
        public static void WriteExceptionLog(Exception e)
        {
            Console.Error.WriteLine(e);
        }

        public static void DeleteTmpFile(string filePath)
        {
            if (File.Exists(filePath))
                File.Delete(filePath);
        }

        /// <summary>
        /// Strict real literal: digits, a decimal point, digits, and an optional exponent.
        /// </summary>
        public static bool CheckRealForLustre(string value)
        {
            return value != null && Regex.IsMatch(value, @"^[+-]?\d+\.\d+([eE][+-]?\d+)?$");
        }
    }
}

namespace Common.Controller
{
    /// <summary>
    /// A command the host offers in its menu: Run on a click, when CanExecute allows it.
    /// </summary>
    public abstract class CommandBase
    {
        public abstract void Run();
        public abstract bool CanExecute(object param);
        public abstract void Execute(object param);
    }
}
