// Part of a small stand-in for the Prism library, written from this program's callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using System.Windows.Input;

namespace Prism.Commands;

/// <summary>
/// Shared base of the delegate commands: raises CanExecuteChanged on the context the command was
/// built on, and can watch property paths of the view model to raise it by itself.
/// </summary>
public abstract class DelegateCommandBase : ICommand
{
    private readonly SynchronizationContext _synchronizationContext = SynchronizationContext.Current;
    private readonly HashSet<string> _observedPaths = new HashSet<string>();

    public event EventHandler CanExecuteChanged;

    public void RaiseCanExecuteChanged()
    {
        if (_synchronizationContext != null && _synchronizationContext != SynchronizationContext.Current)
            _synchronizationContext.Post(_ => CanExecuteChanged?.Invoke(this, EventArgs.Empty), null);
        else
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Watches a path such as <c>() => A.B</c>: every INotifyPropertyChanged object on the path is
    /// listened to, and a change of any link raises CanExecuteChanged.
    /// </summary>
    protected void ObservesPropertyInternal<T>(Expression<Func<T>> propertyExpression)
    {
        // Walk from the last member back to the root object (the view model captured by the lambda).
        var members = new List<MemberInfo>();
        Expression current = propertyExpression.Body;
        while (current is MemberExpression memberExpression)
        {
            members.Insert(0, memberExpression.Member);
            current = memberExpression.Expression;
        }
        object root = current is ConstantExpression constant ? constant.Value : null;

        string path = string.Join(".", members.ConvertAll(m => m.Name));
        if (!_observedPaths.Add(path))
            throw new ArgumentException($"'{path}' is already being observed.", nameof(propertyExpression));

        PropertyPathLink first = null;
        for (int i = members.Count - 1; i >= 0; i--)
            first = new PropertyPathLink(members[i], first, RaiseCanExecuteChanged);
        first?.Attach(root);
    }

    protected abstract void Execute(object parameter);

    protected abstract bool CanExecute(object parameter);

    void ICommand.Execute(object parameter)
    {
        Execute(parameter);
    }

    bool ICommand.CanExecute(object parameter)
    {
        return CanExecute(parameter);
    }

    /// <summary>One member of an observed path, listening on the object that owns that member.</summary>
    private sealed class PropertyPathLink
    {
        private readonly MemberInfo _member;
        private readonly PropertyPathLink _next;
        private readonly Action _changed;
        private INotifyPropertyChanged _owner;
        private object _ownerObject;

        public PropertyPathLink(MemberInfo member, PropertyPathLink next, Action changed)
        {
            _member = member;
            _next = next;
            _changed = changed;
        }

        /// <summary>Moves this link (and the rest of the path) onto a new owner object.</summary>
        public void Attach(object owner)
        {
            if (_owner != null)
                _owner.PropertyChanged -= OnOwnerPropertyChanged;

            _ownerObject = owner;
            _owner = owner as INotifyPropertyChanged;
            if (_owner != null)
                _owner.PropertyChanged += OnOwnerPropertyChanged;

            _next?.Attach(ReadValue());
        }

        private object ReadValue()
        {
            if (_ownerObject == null)
                return null;
            if (_member is PropertyInfo property)
                return property.GetValue(_ownerObject);
            if (_member is FieldInfo field)
                return field.GetValue(_ownerObject);
            return null;
        }

        private void OnOwnerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.PropertyName) && e.PropertyName != _member.Name)
                return;

            _next?.Attach(ReadValue());
            _changed();
        }
    }
}

/// <summary>A command over an action without parameter and an optional can-execute check.</summary>
public class DelegateCommand : DelegateCommandBase
{
    private readonly Action _executeMethod;
    private readonly Func<bool> _canExecuteMethod;

    public DelegateCommand(Action executeMethod)
        : this(executeMethod, null)
    {
    }

    public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
    {
        _executeMethod = executeMethod;
        _canExecuteMethod = canExecuteMethod;
    }

    public void Execute()
    {
        _executeMethod();
    }

    public bool CanExecute()
    {
        return _canExecuteMethod == null || _canExecuteMethod();
    }

    public DelegateCommand ObservesProperty<T>(Expression<Func<T>> propertyExpression)
    {
        ObservesPropertyInternal(propertyExpression);
        return this;
    }

    protected override void Execute(object parameter)
    {
        Execute();
    }

    protected override bool CanExecute(object parameter)
    {
        return CanExecute();
    }
}

/// <summary>A command over an action taking a parameter of type T; the ICommand parameter is cast to T.</summary>
public class DelegateCommand<T> : DelegateCommandBase
{
    private readonly Action<T> _executeMethod;
    private readonly Func<T, bool> _canExecuteMethod;

    public DelegateCommand(Action<T> executeMethod)
        : this(executeMethod, null)
    {
    }

    public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
    {
        _executeMethod = executeMethod;
        _canExecuteMethod = canExecuteMethod;
    }

    public void Execute(T parameter)
    {
        _executeMethod(parameter);
    }

    public bool CanExecute(T parameter)
    {
        return _canExecuteMethod == null || _canExecuteMethod(parameter);
    }

    protected override void Execute(object parameter)
    {
        Execute(parameter == null ? default : (T)parameter);
    }

    protected override bool CanExecute(object parameter)
    {
        return CanExecute(parameter == null ? default : (T)parameter);
    }
}
