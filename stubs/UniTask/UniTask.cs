// Stand-in for UniTask: UniTask and UniTaskVoid hand on to System.Threading.Tasks.
global using UniTask = System.Threading.Tasks.Task;
global using UniTaskVoid = System.Threading.Tasks.Task;
using System.Threading.Tasks;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    /// <summary>
    /// UniTask here is Task, not the library's own struct.
    /// </summary>
    public static class UniTaskExtensions
    {
        public static void Forget(this Task task)
        {
            task.ContinueWith(faulted => Debug.LogException(faulted.Exception.InnerException), TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously);
        }
    }
}
