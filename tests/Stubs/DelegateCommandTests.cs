using System.Windows.Input;
using Prism.Commands;
using Prism.Mvvm;
using Xunit;

namespace ralsaLio.Tests.Stubs
{
    public class DelegateCommandTests
    {
        [Fact]
        public void CanExecuteFollowsTheObservedProperty()
        {
            var owner = new Owner();
            int changes = 0;
            DelegateCommand command = new DelegateCommand(() => { }, () => owner.IsReady).ObservesProperty(() => owner.IsReady);
            command.CanExecuteChanged += (s, e) => changes++;

            owner.IsReady = true;

            Assert.Equal(1, changes);
            Assert.True(((ICommand)command).CanExecute(null));
            owner.Other = 1;
            Assert.Equal(1, changes);
        }

        [Fact]
        public void ObservingAPathFollowsBothTheChildAndItsReplacement()
        {
            var owner = new Owner { Child = new Owner() };
            int changes = 0;
            var command = new DelegateCommand<string>(_ => { }, _ => owner.Child.IsReady).ObservesProperty(() => owner.Child.IsReady);
            command.CanExecuteChanged += (s, e) => changes++;
            Owner oldChild = owner.Child;

            owner.Child.IsReady = true;
            owner.Child = new Owner();
            oldChild.IsReady = false;
            Assert.Equal(2, changes);

            owner.Child.IsReady = true;
            Assert.Equal(3, changes);
            Assert.True(command.CanExecute("x"));
        }

        private class Owner : BindableBase
        {
            private bool isReady;
            private int other;
            private Owner child;

            public bool IsReady { get => isReady; set => SetProperty(ref isReady, value); }

            public int Other { get => other; set => SetProperty(ref other, value); }

            public Owner Child { get => child; set => SetProperty(ref child, value); }
        }
    }
}
