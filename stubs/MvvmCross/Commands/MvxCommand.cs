// Stand-in for MvvmCross.Commands (MvvmCross is not served here): ICommand implementations, sync and async.
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MvvmCross.Commands
{
    public interface IMvxCommand : ICommand
    {
        void RaiseCanExecuteChanged();
        void Execute();
    }

    public interface IMvxCommand<in T> : IMvxCommand
    {
        void Execute(T parameter);
    }

    public interface IMvxAsyncCommand : IMvxCommand
    {
        Task ExecuteAsync(object parameter = null);
    }

    public interface IMvxAsyncCommand<in T> : IMvxCommand<T>
    {
        Task ExecuteAsync(T parameter);
    }

    /// <summary>Shared parts: CanExecute via an optional predicate and the CanExecuteChanged event.</summary>
    public abstract class MvxCommandBase
    {
        /// <summary>
        /// This plain event holds its handlers strongly, whereas MvvmCross's command base by
        /// default keeps CanExecuteChanged handlers through a weak command helper.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// An argument that is not a T becomes default(T) in this stub, whereas MvvmCross first
        /// tries to convert it to T, for example a string to a number.
        /// </summary>
        protected static T Cast<T>(object parameter) => parameter is T typed ? typed : default;
    }

    public class MvxCommand : MvxCommandBase, IMvxCommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public MvxCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute() => _canExecute == null || _canExecute();
        public bool CanExecute(object parameter) => CanExecute();

        public void Execute()
        {
            if (CanExecute())
                _execute();
        }

        public void Execute(object parameter) => Execute();
    }

    public class MvxCommand<T> : MvxCommandBase, IMvxCommand<T>
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public MvxCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(T parameter) => _canExecute == null || _canExecute(parameter);
        public bool CanExecute(object parameter) => CanExecute(Cast<T>(parameter));
        public bool CanExecute() => CanExecute(default(T));

        public void Execute(T parameter)
        {
            if (CanExecute(parameter))
                _execute(parameter);
        }

        public void Execute(object parameter) => Execute(Cast<T>(parameter));
        public void Execute() => Execute(default(T));
    }

    /// <summary>Runs a task; unless concurrent runs are allowed, it cannot execute again while one is running.</summary>
    public abstract class MvxAsyncCommandBase : MvxCommandBase
    {
        private readonly bool _allowConcurrentExecutions;
        private int _running;

        protected MvxAsyncCommandBase(bool allowConcurrentExecutions)
        {
            _allowConcurrentExecutions = allowConcurrentExecutions;
        }

        protected bool IsFree => _allowConcurrentExecutions || _running == 0;

        protected async Task Run(Func<Task> execute)
        {
            Interlocked.Increment(ref _running);
            RaiseCanExecuteChanged();
            try
            {
                await execute();
            }
            finally
            {
                Interlocked.Decrement(ref _running);
                RaiseCanExecuteChanged();
            }
        }
    }

    public class MvxAsyncCommand : MvxAsyncCommandBase, IMvxAsyncCommand
    {
        private readonly Func<CancellationToken, Task> _execute;
        private readonly Func<bool> _canExecute;

        public MvxAsyncCommand(Func<Task> execute, Func<bool> canExecute = null, bool allowConcurrentExecutions = false)
            : this(_ => execute(), canExecute, allowConcurrentExecutions)
        {
        }

        public MvxAsyncCommand(Func<CancellationToken, Task> execute, Func<bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(allowConcurrentExecutions)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute() => IsFree && (_canExecute == null || _canExecute());
        public bool CanExecute(object parameter) => CanExecute();

        /// <summary>
        /// The delegate always gets CancellationToken.None, and this stub has no Cancel or
        /// IsRunning, whereas MvvmCross's async command hands over a token that its Cancel method
        /// trips.
        /// </summary>
        public Task ExecuteAsync(object parameter = null)
            => CanExecute() ? Run(() => _execute(CancellationToken.None)) : Task.CompletedTask;

        public async void Execute(object parameter) => await ExecuteAsync(parameter);
        public void Execute() => Execute(null);
    }

    public class MvxAsyncCommand<T> : MvxAsyncCommandBase, IMvxAsyncCommand<T>
    {
        private readonly Func<T, Task> _execute;
        private readonly Func<T, bool> _canExecute;

        public MvxAsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(allowConcurrentExecutions)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(T parameter) => IsFree && (_canExecute == null || _canExecute(parameter));
        public bool CanExecute(object parameter) => CanExecute(Cast<T>(parameter));
        public bool CanExecute() => CanExecute(default(T));

        public Task ExecuteAsync(T parameter)
            => CanExecute(parameter) ? Run(() => _execute(parameter)) : Task.CompletedTask;

        public async void Execute(T parameter) => await ExecuteAsync(parameter);
        public void Execute(object parameter) => Execute(Cast<T>(parameter));
        public void Execute() => Execute(default(T));
    }
}
