// Stand-in for ReactiveCommandSlim of ReactiveProperty 9, which is not served here (only 8.2.0 is):
// hands each call on to ReactiveProperty 8.2.0's ReactiveCommand.
using System;

namespace Reactive.Bindings
{
    public class ReactiveCommandSlim : ReactiveCommand
    {
        public ReactiveCommandSlim()
        {
        }

        public ReactiveCommandSlim(IObservable<bool> canExecuteSource) : base(canExecuteSource)
        {
        }
    }

    public static class ReactiveCommandSlimExtensions
    {
        public static ReactiveCommandSlim ToReactiveCommandSlim(this IObservable<bool> canExecuteSource)
        {
            return new ReactiveCommandSlim(canExecuteSource);
        }
    }
}
