/*
 * Makes an assembly stored as a manifest resource inside the executing assembly loadable from
 * memory, by hooking the current AppDomain's assembly and resource resolution. The static
 * constructor registers both handlers before calling Assembly.Load, so that a lookup of the
 * resource name that is not otherwise found can be answered by OnAssemblyResolve. The loaded
 * assembly is then kept for OnResourceResolve to use.
 */
using System;
using System.Reflection;

namespace App.Menus {
 class EmbeddedAssemblyLoader2 {
  private static readonly Assembly embeddedAssembly;

  public EmbeddedAssemblyLoader2() {
  }

  static EmbeddedAssemblyLoader2() {
   AppDomain.CurrentDomain.ResourceResolve += new ResolveEventHandler(OnResourceResolve);
   AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(OnAssemblyResolve);
   Assembly a = Assembly.GetExecutingAssembly();
   string s = GetResourceName(a);
   embeddedAssembly = Assembly.Load(s);
  }

  /// <summary>
  /// Calling this empty method forces the static constructor to run first.
  /// </summary>
  internal static void Initialize() {}

  private static Assembly OnAssemblyResolve(Object sender, ResolveEventArgs args) {
   Assembly a = Assembly.GetExecutingAssembly();
   string resource = GetResourceName(a);
   if (args.Name.StartsWith(resource)) {
    var stream = a.GetManifestResourceStream(resource);
    // The raw resource stream goes through StreamHelper.ReadResource, with the value 97, before
    // its bytes are loaded.
    var bytes = StreamHelper.ReadResource(97L, stream);
    return Assembly.Load(bytes);
   }
   return null;
  }

  private static string GetResourceName(Assembly candidate) {
   string name = candidate.FullName;
   int i = name.IndexOf(',');
   if (i >= 0) {
    name = name.Substring(0, i);
   }
   return name + '&';
  }

  /// <summary>
  /// Returns null when the embedded assembly is missing or has no resource with exactly the
  /// requested name.
  /// </summary>
  private static Assembly OnResourceResolve(Object sender, ResolveEventArgs args) {
   if (embeddedAssembly != null) {
    foreach (var n in embeddedAssembly.GetManifestResourceNames()) {
     // If the resource exists, return the assembly
     if (n == args.Name) {
      return embeddedAssembly;
     }
    }
    return null;
   }
   return embeddedAssembly;
  }
 }
}
