/*
 * Loads dependency assemblies that are embedded as manifest resources of the executing assembly.
 * InitializeResources decodes a packed list of name and resource pairs. It writes some of those
 * resources straight to files beside the assembly, records the rest in resourceNames, and then
 * hooks AppDomain.AssemblyResolve. When the runtime cannot find an assembly, ResolveAssembly
 * matches the requested name through NamesMatch, loads the resource bytes (with an optional
 * companion resource as symbols) and caches the result in loadedAssemblies. If loading from memory
 * fails, the bytes go through WriteTempFile and are loaded from disk.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using DevComponents.Editors;
using DevComponents.AdvTree;
using DevComponents.DotNetBar.Controls;
using DevComponents.DotNetBar.Metro;
namespace App.Menus
{
	internal class EmbeddedAssemblyLoader
	{
		public EmbeddedAssemblyLoader()
		{
		}
		/// <summary>
		/// This must run before any code needs an embedded assembly, because the resolve handler is
		/// attached only at the end, after resourceNames has been filled.
		/// </summary>
		internal static void InitializeResources()
		{
			// Each character is stored bitwise-complemented and the loop below inverts it back.
			// The decoded text is split on backticks into pairs: an even position holds a name and
			// the next position holds its manifest resource name.
			string text = "ﾪﾑﾖﾔﾚﾆ\uffd1ﾱﾚﾋￓ\uffdfﾩﾚﾍﾌﾖﾐﾑￂￎ\uffd1ￌ\uffd1ￊ\uffd1ￎￓ\uffdfﾼﾊﾓﾋﾊﾍﾚￂﾑﾚﾊﾋﾍﾞﾓￓ\uffdfﾯﾊﾝﾓﾖﾜﾴﾚﾆﾫﾐﾔﾚﾑￂ\uffc8ￏￇￌﾜﾛ\uffc9ﾚￏ\uffc8ﾞ\uffc9\uffc9ﾙￇￌﾟﾛﾞﾏﾇﾇￔﾐﾌﾫￆￏﾹﾭￎﾝﾊﾝﾵￊﾧﾭﾮￂￂ";
            char[] array = text.ToCharArray();
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = (char)~(int)array[i];
            }
            text = new string(array);
            string[] array2 = text.Split(new char[]
			{
				'`'
			});
            if (array2 != null)
            {
                int j;
                for (j = 0; j < array2.Length; j += 2)
                {
                    // Resources whose name starts with the prefix from StringTable.Lookup are
                    // extracted to a file next to the executing assembly instead of being resolved
                    // on demand. An existing file is left untouched, and any failure is swallowed
                    // so that startup continues.
                    if (array2[j + 1].StartsWith(StringTable.Lookup(782782)))
                    {
                        try
                        {
                            Assembly executingAssembly = Assembly.GetExecutingAssembly();
                            string text2 = Path.Combine(Path.GetDirectoryName(executingAssembly.Location), array2[j]);
                            if (!File.Exists(text2))
                            {
                                foreach (string text3 in executingAssembly.GetManifestResourceNames())
                                {
                                    if (text3 == array2[j + 1])
                                    {
                                        Stream stream = executingAssembly.GetManifestResourceStream(text3);
                                        var array3 = StreamHelper.ReadResource(97L, stream);
                                        using (FileStream fileStream = new FileStream(text2, FileMode.Create, FileAccess.Write))
                                        {
                                            fileStream.Write(array3, 0, array3.Length);
                                        }
                                        stream.Close();
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        // Other entries are only recorded, keyed by name, for ResolveAssembly to
                        // use later. A repeated name overwrites the earlier resource name.
                        EmbeddedAssemblyLoader.resourceNames[array2[j]] = array2[j + 1];
                    }
                }
            }
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(EmbeddedAssemblyLoader.ResolveAssembly);
        }
        /// <summary>
        /// Writes data to the temp path, under folder, as fileName plus extension, creates the
        /// folder if needed, and returns the path. If the file already exists it is reused without
        /// being rewritten.
        /// </summary>
        private static string WriteTempFile(byte[] data, string folder, string fileName, string extension)
        {
            folder = Path.Combine(Path.GetTempPath(), folder);
            string text = Path.Combine(folder, fileName + extension);
            if (!File.Exists(text))
            {
                Directory.CreateDirectory(folder);
                FileStream fileStream = new FileStream(text, FileMode.Create, FileAccess.Write);
                fileStream.Write(data, 0, data.Length);
                fileStream.Close();
            }
            return text;
        }
        private static bool NamesMatch(string requestedName, string knownName)
        {
            try
            {
                string[] array = requestedName.Split(new char[]
				{
					','
				});
                string[] array2 = knownName.Split(new char[]
				{
					','
				});
                for (int i = 0; i < array.Length; i++)
                {
                    array[i] = array[i].Trim();
                }
                for (int j = 0; j < array2.Length; j++)
                {
                    array2[j] = array2[j].Trim();
                }
                string[] array3 = array;
                for (int k = 0; k < array3.Length; k++)
                {
                    string text = array3[k];
                    bool flag = false;
                    for (int l = 0; l < array2.Length; l++)
                    {
                        if (string.Equals(text, array2[l], StringComparison.CurrentCultureIgnoreCase))
                        {
                            flag = true;
                            break;
                        }
                    }
                    if (!flag)
                    {
                        return false;
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Runs under a lock on loadedAssemblies, so resolve requests use both tables one at a
        /// time. Returning null tells the runtime that this handler cannot supply the assembly.
        /// </summary>
        private static Assembly ResolveAssembly(object sender, ResolveEventArgs args)
        {
            Hashtable obj = EmbeddedAssemblyLoader.loadedAssemblies;
            System.Reflection.Assembly result;
            lock (obj)
            {
                Assembly assembly = null;
                string name = args.Name;
                string text = string.Empty;
                // Only the first recorded name that matches is used. A cached assembly under that
                // name is returned at once; otherwise its resource name becomes the one to load.
                foreach (string text2 in EmbeddedAssemblyLoader.resourceNames.Keys)
                {
                    if (EmbeddedAssemblyLoader.NamesMatch(name, text2))
                    {
                        assembly = (EmbeddedAssemblyLoader.loadedAssemblies[text2] as Assembly);
                        if (assembly != null)
                        {
                            result = assembly;
                            return result;
                        }
                        text = (EmbeddedAssemblyLoader.resourceNames[text2] as string);
                        break;
                    }
                }
                // If no name matched, text is still empty and the handler declines.
                if (text.Length == 0)
                {
                    result = null;
                }
                else
                {
                    Assembly executingAssembly = Assembly.GetExecutingAssembly();
                    string[] manifestResourceNames = executingAssembly.GetManifestResourceNames();
                    for (int i = 0; i < manifestResourceNames.Length; i++)
                    {
                        string text3 = manifestResourceNames[i];
                        if (text3 == text)
                        {
                            Stream stream = executingAssembly.GetManifestResourceStream(text3);
                            byte[] array = StreamHelper.ReadResource(97L, stream);
                            byte[] array2 = null;
                            try
                            {
                                // The companion resource name is the main resource name plus a
                                // suffix from StringTable.Lookup. If that resource exists, its
                                // bytes are passed as the symbol store to Assembly.Load. text
                                // keeps this suffix and is reused below as the temp folder name.
                                text += StringTable.Lookup(738761);
                                string[] manifestResourceNames2 = executingAssembly.GetManifestResourceNames();
                                for (int j = 0; j < manifestResourceNames2.Length; j++)
                                {
                                    string text4 = manifestResourceNames2[j];
                                    if (text4 == text)
                                    {
                                        Stream stream2 = executingAssembly.GetManifestResourceStream(text4);
                                        array2 = StreamHelper.ReadResource(97L, stream2);
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }
                            bool flag = false;
                            try
                            {
                                if (array2 == null)
                                {
                                    assembly = Assembly.Load(array);
                                }
                                else
                                {
                                    // Loading with symbols is tried first, and any exception falls
                                    // back to loading the bare image.
                                    try
                                    {
                                        assembly = Assembly.Load(array, array2);
                                    }
                                    catch (Exception)
                                    {
                                        assembly = Assembly.Load(array);
                                    }
                                }
                            }
                            catch (FileLoadException)
                            {
                                flag = true;
                            }
                            catch (BadImageFormatException)
                            {
                                flag = true;
                            }
                            // A FileLoadException or BadImageFormatException sends loading to disk
                            // instead. The image is written as the simple name plus an extension,
                            // in a temp folder named after the suffixed resource name, with the
                            // symbols beside it, and is then opened with LoadFile. Exceptions of
                            // other types escape the handler.
                            if (flag)
                            {
                                string text5 = EmbeddedAssemblyLoader.GetSimpleName(name);
                                string text6 = EmbeddedAssemblyLoader.WriteTempFile(array, text, text5, StringTable.Lookup(754864));
                                if (array2 != null)
                                {
                                    EmbeddedAssemblyLoader.WriteTempFile(array2, text, text5, StringTable.Lookup(782785));
                                }
                                assembly = Assembly.LoadFile(text6);
                            }
                            // The loaded assembly is cached under the full requested name.
                            EmbeddedAssemblyLoader.loadedAssemblies[name] = assembly;
                            result = assembly;
                            return result;
                        }
                    }
                    // A recorded resource name with no matching manifest resource also declines.
                    result = null;
                }
            }
            return result;
        }
        private static string GetSimpleName(string assemblyName)
        {
            int num = assemblyName.IndexOf(',');
            if (num >= 0)
            {
                assemblyName = assemblyName.Substring(0, num);
            }
            return assemblyName;
        }
        /// <summary>
        /// Static and shared by every resolve call. This table also serves as the lock object.
        /// </summary>
        private static readonly Hashtable loadedAssemblies = new Hashtable();
        private static readonly Hashtable resourceNames = new Hashtable();
    }
}
