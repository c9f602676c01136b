using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using UnityEngine;

// Helper method for awaiting the AsyncOperation.
// This makes you able to uses async/await with newer Unity Versions.
public static class ExtensionMethods
{
    public static TaskAwaiter GetAwaiter(this AsyncOperation asyncOp)
    {
        var tcs = new TaskCompletionSource<object>();
        // The awaiter finishes when Unity raises completed; the operation's result is not passed
        // through.
        asyncOp.completed += obj => { tcs.SetResult(null); };
        return ((Task)tcs.Task).GetAwaiter();
    }
}
