/*
 * A command that runs an asynchronous method. It shares Prism's command base, so it can observe
 * properties like DelegateCommand does.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Prism.Commands;

namespace Evvivia.Infrastructure.Commands;

public class AsyncCommand : DelegateCommandBase
{
    private readonly Func<Task> _executeMethod;
    private readonly Func<bool> _canExecuteMethod;

    public AsyncCommand(Func<Task> executeMethod) : this(executeMethod, () => true)
    {
    }

    public AsyncCommand(Func<Task> executeMethod, Func<bool> canExecuteMethod)
    {
        _executeMethod = executeMethod;
        _canExecuteMethod = canExecuteMethod;
    }

    public AsyncCommand ObservesProperty<T>(Expression<Func<T>> propertyExpression)
    {
        ObservesPropertyInternal(propertyExpression);
        return this;
    }

    protected override async void Execute(object parameter) => await _executeMethod();

    protected override bool CanExecute(object parameter) => _canExecuteMethod();
}
