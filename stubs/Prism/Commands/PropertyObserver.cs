// Part of the Prism stand-in: watches a property path such as this.Settings.IsSecured and calls
// back when any property on the path changes.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;

namespace Prism.Commands
{
    internal class PropertyObserver
    {
        private readonly MemberInfo member;
        private readonly PropertyObserver next;
        private readonly Action onChanged;
        private object owner;

        private PropertyObserver(IReadOnlyList<MemberInfo> path, int index, Action onChanged)
        {
            member = path[index];
            this.onChanged = onChanged;
            if (index + 1 < path.Count)
            {
                next = new PropertyObserver(path, index + 1, onChanged);
            }
        }

        /// <summary>
        /// The expression is a chain of members read from a constant: the view model itself or a
        /// closure (e.g. () => Settings.IsSecured).
        /// </summary>
        public static void Observe(Expression expression, Action onChanged)
        {
            var path = new List<MemberInfo>();
            while (expression is MemberExpression memberExpression)
            {
                path.Insert(0, memberExpression.Member);
                expression = memberExpression.Expression;
            }

            if (!(expression is ConstantExpression constantExpression) || path.Count == 0)
            {
                throw new NotSupportedException($"Only a chain of properties can be observed, not {expression}.");
            }

            new PropertyObserver(path, 0, onChanged).Watch(constantExpression.Value);
        }

        /// <summary>
        /// Listens to the new owner and moves the rest of the path to the value it now holds.
        /// </summary>
        private void Watch(object newOwner)
        {
            if (owner is INotifyPropertyChanged oldNotifier)
            {
                oldNotifier.PropertyChanged -= OnOwnerPropertyChanged;
            }

            owner = newOwner;
            if (owner is INotifyPropertyChanged notifier)
            {
                notifier.PropertyChanged += OnOwnerPropertyChanged;
            }

            next?.Watch(GetValue());
        }

        private void OnOwnerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == member.Name)
            {
                next?.Watch(GetValue());
                onChanged();
            }
        }

        private object GetValue()
        {
            if (owner == null)
            {
                return null;
            }

            return member is PropertyInfo property ? property.GetValue(owner) : ((FieldInfo)member).GetValue(owner);
        }
    }
}
