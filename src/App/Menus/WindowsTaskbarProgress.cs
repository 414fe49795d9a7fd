using System.Runtime.InteropServices;

namespace App.Menus
{
    /// <summary>
    /// The Windows taskbar's TaskbarList coclass, seen through its ITaskbarList3 interface (ITaskbarProgress):
    /// `new WindowsTaskbarProgress()` creates the coclass, as a type library import declares it. Mono has no shell
    /// taskbar and no COM server (ole32): the coclass is the stand-in of stubs/Native/TaskbarList.cs.
    /// </summary>
    [ComImport]
    [Guid("ea1afb91-9e28-4b86-90e9-9e9f8a5eefaf")]
    [CoClass(typeof(TaskbarListClass))]
    internal interface WindowsTaskbarProgress : ITaskbarProgress
    {
    }
}
