/*
 * Resolves assemblies the runtime cannot find by loading them from compressed manifest resources
 * embedded in this executable. Attach subscribes to AssemblyResolve once. Each request is checked
 * first against a cache of known misses, then against assemblies already loaded in the domain,
 * then against the resource maps filled by the static constructor. Symbols are loaded with the
 * assembly when a matching symbol resource exists. Names that resolve nowhere are cached as
 * misses, and retargetable ones fall back to a normal load.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Threading;
namespace Costura
{
    static class AssemblyLoader
    {
        static object nullCacheLock = new object();
        /// <summary>
        /// Full requested names that no resource matched, so repeat requests return null at once;
        /// guarded by nullCacheLock because resolution can run on any thread.
        /// </summary>
        static Dictionary<string, bool> nullCache = new Dictionary<string, bool>();
        /// <summary>
        /// Keys are lower-case simple names, prefixed with the culture name for satellite
        /// assemblies, mapped to resource names.
        /// </summary>
        static Dictionary<string, string> assemblyNames = new Dictionary<string, string>();
        static Dictionary<string, string> symbolNames = new Dictionary<string, string>();

        static AssemblyLoader()
        {
            assemblyNames.Add("costura", "costura.costura.dll.compressed");
            assemblyNames.Add("newtonsoft.json", "costura.newtonsoft.json.dll.compressed");
            assemblyNames.Add("nito.asyncex.context", "costura.nito.asyncex.context.dll.compressed");
            assemblyNames.Add("nito.asyncex.tasks", "costura.nito.asyncex.tasks.dll.compressed");
            assemblyNames.Add("nito.disposables", "costura.nito.disposables.dll.compressed");
            assemblyNames.Add("paraworlddata", "costura.paraworlddata.dll.compressed");
            symbolNames.Add("paraworlddata", "costura.paraworlddata.pdb.compressed");
            assemblyNames.Add("pwdiscordshared", "costura.pwdiscordshared.dll.compressed");
            symbolNames.Add("pwdiscordshared", "costura.pwdiscordshared.pdb.compressed");
            assemblyNames.Add("shared", "costura.shared.dll.compressed");
            symbolNames.Add("shared", "costura.shared.pdb.compressed");
        }

        static string CultureToString(CultureInfo culture)
        {
            if (culture == null)
            {
                return "";
            }
            return culture.Name;
        }

        static Assembly ReadExistingAssembly(AssemblyName name)
        {
            var currentDomain = AppDomain.CurrentDomain;
            var assemblies = currentDomain.GetAssemblies();

            foreach (var assembly in assemblies)
            {
                var assemblyName = assembly.GetName();
                // Matches by simple name and culture only, ignoring version and public key, so any
                // loaded copy satisfies the request.
                if (string.Equals(assemblyName.Name, name.Name, StringComparison.InvariantCultureIgnoreCase) &&
                    string.Equals(CultureToString(assemblyName.CultureInfo), CultureToString(name.CultureInfo), StringComparison.InvariantCultureIgnoreCase))
                {
                    return assembly;
                }
            }
            return null;
        }

        static void CopyTo(Stream source, Stream destination)
        {
            byte[] buffer = new byte[81920];
            int read;
            while ((read = source.Read(buffer, 0, buffer.Length)) != 0)
            {
                destination.Write(buffer, 0, read);
            }
        }

        static Stream LoadStream(string fullName)
        {
            var executingAssembly = Assembly.GetExecutingAssembly();
            // Compressed resources are inflated fully into memory and rewound, so callers get a
            // stream at position zero with a known Length.
            if (fullName.EndsWith(".compressed"))
            {
                using (var stream = executingAssembly.GetManifestResourceStream(fullName))
                using (var compressStream = new DeflateStream(stream, CompressionMode.Decompress))
                {
                    var memStream = new MemoryStream();
                    CopyTo(compressStream, memStream);
                    memStream.Position = 0;
                    return memStream;
                }
            }

            // Returns the raw manifest stream, which is null when no resource has that name.
            return executingAssembly.GetManifestResourceStream(fullName);
        }

        static Stream LoadStream(Dictionary<string, string> resourceNames, string name)
        {
            string resourceName;
            if (resourceNames.TryGetValue(name, out resourceName))
            {
                return LoadStream(resourceName);
            }

            return null;
        }

        static byte[] ReadStream(Stream stream)
        {
            // Sizes the buffer from stream.Length.
            var buffer = new byte[stream.Length];
            stream.Read(buffer, 0, buffer.Length);
            return buffer;
        }

        static Assembly ReadFromEmbeddedResources(Dictionary<string, string> assemblyNames, Dictionary<string, string> symbolNames, AssemblyName requestedAssemblyName)
        {
            var assemblyName = requestedAssemblyName.Name.ToLowerInvariant();
            // A request for Foo with culture de becomes "de.foo"; the invariant culture leaves
            // just "foo".
            if (requestedAssemblyName.CultureInfo != null && !string.IsNullOrEmpty(requestedAssemblyName.CultureInfo.Name))
            {
                assemblyName = requestedAssemblyName.CultureInfo.Name + "." + assemblyName;
            }

            byte[] assemblyData;
            using (var stream = LoadStream(assemblyNames, assemblyName))
            {
                if (stream == null)
                {
                    return null;
                }
                assemblyData = ReadStream(stream);
            }

            using (var stream = LoadStream(symbolNames, assemblyName))
            {
                if (stream != null)
                {
                    var symbolData = ReadStream(stream);
                    // Loading the image together with its symbol bytes makes debug symbols
                    // available for the embedded assembly.
                    return Assembly.Load(assemblyData, symbolData);
                }
            }
            return Assembly.Load(assemblyData);
        }

        public static Assembly ResolveAssembly(object sender, ResolveEventArgs e)
        {
            lock (nullCacheLock)
            {
                if (nullCache.ContainsKey(e.Name))
                {
                    return null;
                }
            }

            var requestedAssemblyName = new AssemblyName(e.Name);

            var existingAssembly = ReadExistingAssembly(requestedAssemblyName);
            if (existingAssembly != null)
            {
                return existingAssembly;
            }

            var assembly = ReadFromEmbeddedResources(assemblyNames, symbolNames, requestedAssemblyName);
            if (assembly == null)
            {
                lock (nullCacheLock)
                {
                    nullCache[e.Name] = true;
                }
                // Retargetable references go to the normal loader; other misses return null,
                // leaving the load to other handlers or the runtime.
                if ((requestedAssemblyName.Flags & AssemblyNameFlags.Retargetable) != 0)
                {
                    assembly = Assembly.Load(requestedAssemblyName);
                }
            }

            return assembly;
        }

        static int isAttached;

        [System.Runtime.CompilerServices.ModuleInitializer]
        public static void Attach()
        {
            // Interlocked.Exchange lets only the first caller subscribe, even when calls are
            // concurrent.
            if (Interlocked.Exchange(ref isAttached, 1) == 1)
            {
                return;
            }
            AppDomain.CurrentDomain.AssemblyResolve += ResolveAssembly;
        }
    }
}
