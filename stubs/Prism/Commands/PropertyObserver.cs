// Stand-in for Prism's commands (Prism.Commands), written from this program's calls; not the library.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;

namespace Prism.Commands
{
    /// <summary>
    /// Watches a property path such as <c>() => ActCalibration.CertificateId</c>: it listens to
    /// PropertyChanged of each object along the path that notifies, follows the path anew when an
    /// inner object is replaced, and calls the given action whenever a property of the path changes.
    /// </summary>
    internal sealed class PropertyObserver
    {
        private readonly MemberInfo[] _members;
        private readonly INotifyPropertyChanged[] _owners;
        private readonly PropertyChangedEventHandler[] _handlers;
        private readonly Action _changed;

        public PropertyObserver(LambdaExpression propertyExpression, Action changed)
        {
            var members = new List<MemberInfo>();
            var expression = propertyExpression.Body;
            while (expression is MemberExpression memberExpression)
            {
                members.Insert(0, memberExpression.Member);
                expression = memberExpression.Expression;
            }

            if (members.Count == 0 || (expression != null && !(expression is ConstantExpression)))
                throw new NotSupportedException("Only a property path such as () => Owner.Property can be observed: " + propertyExpression);

            _members = members.ToArray();
            _owners = new INotifyPropertyChanged[_members.Length];
            _handlers = new PropertyChangedEventHandler[_members.Length];
            _changed = changed;
            for (var i = 0; i < _members.Length; i++)
            {
                var level = i;
                _handlers[i] = (sender, e) => OnPropertyChanged(level, sender, e);
            }

            Attach(0, ((ConstantExpression)expression)?.Value);
        }

        private void OnPropertyChanged(int level, object sender, PropertyChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.PropertyName) && e.PropertyName != _members[level].Name)
                return;

            if (level + 1 < _members.Length)
                Attach(level + 1, GetValue(_members[level], sender));

            _changed();
        }

        /// <summary>
        /// Listens to <paramref name="owner"/> for the member at <paramref name="level"/> and to the
        /// objects it leads to for the rest of the path, leaving the objects listened to before.
        /// </summary>
        private void Attach(int level, object owner)
        {
            for (var i = level; i < _members.Length; i++)
            {
                if (_owners[i] != null)
                    _owners[i].PropertyChanged -= _handlers[i];

                _owners[i] = owner as INotifyPropertyChanged;
                if (_owners[i] != null)
                    _owners[i].PropertyChanged += _handlers[i];

                if (i + 1 < _members.Length)
                    owner = GetValue(_members[i], owner);
            }
        }

        private static object GetValue(MemberInfo member, object owner)
        {
            var property = member as PropertyInfo;
            if (property != null)
                return owner != null || property.GetMethod.IsStatic ? property.GetValue(owner) : null;

            var field = (FieldInfo)member;
            return owner != null || field.IsStatic ? field.GetValue(owner) : null;
        }
    }
}
