using System.Runtime.InteropServices;

namespace App.Menus
{
    /// <summary>
    /// The Windows taskbar's TaskbarList coclass, seen through its ITaskbarList3 interface (ITaskbarProgress):
    /// `new WindowsTaskbarProgress()` creates the COM object, as a type library import declares a coclass.
    /// </summary>
    [ComImport]
    [Guid("ea1afb91-9e28-4b86-90e9-9e9f8a5eefaf")]
    [CoClass(typeof(TaskbarListClass))]
    internal interface WindowsTaskbarProgress : ITaskbarProgress
    {
    }

    [ComImport]
    [Guid("56FDF344-FD6D-11d0-958A-006097C9A090")]
    [ClassInterface(ClassInterfaceType.None)]
    internal class TaskbarListClass
    {
    }
}
