// Stand-in for Microsoft.Bcl.Async (TaskEx), which no registry here serves: QBDesktop compiles this file.
// TaskEx.Run hands on to Task.Run.
namespace System.Threading.Tasks
{
    public static class TaskEx
    {
        public static Task<TResult> Run<TResult>(Func<Task<TResult>> function)
        {
            return Task.Run(function);
        }
    }
}

namespace Microsoft.Threading
{
}
