// Stand-in for MagicOnion's UnaryResult<T>: the awaitable result of a unary service method, holding either
// a ready value or a task that gives it.
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace MagicOnion
{
    public readonly struct UnaryResult<T>
    {
        private readonly T value;
        private readonly Task<T> task;

        public UnaryResult(T value)
        {
            this.value = value;
            task = null;
        }

        public UnaryResult(Task<T> task)
        {
            value = default(T);
            this.task = task;
        }

        public Task<T> ResponseAsync
        {
            get { return task ?? Task.FromResult(value); }
        }

        public TaskAwaiter<T> GetAwaiter()
        {
            return ResponseAsync.GetAwaiter();
        }
    }
}
