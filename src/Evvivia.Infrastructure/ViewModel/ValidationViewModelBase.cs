/*
 * A view model that keeps error messages per property and reports them through
 * INotifyDataErrorInfo, so bound fields show them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Prism.Mvvm;

namespace Evvivia.Infrastructure.ViewModel;

public abstract class ValidationViewModelBase : BindableBase, INotifyDataErrorInfo
{
    /// <summary>
    /// Holds only properties that currently have errors, because ClearErrors removes the key; so
    /// HasErrors is true exactly while some property has a message.
    /// </summary>
    private readonly Dictionary<string, List<string>> _errors = new();

    public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

    public bool HasErrors => _errors.Any();

    /// <summary>
    /// A null name, or one without errors, gives an empty sequence rather than null.
    /// </summary>
    public IEnumerable GetErrors(string propertyName) =>
        propertyName != null && _errors.TryGetValue(propertyName, out var errors) ? errors : Enumerable.Empty<string>();

    /// <summary>
    /// Appends instead of replacing, so the same message added twice shows twice; clear the
    /// property first to reset it.
    /// </summary>
    protected void AddError(string propertyName, string error)
    {
        if (!_errors.TryGetValue(propertyName, out var errors))
            _errors[propertyName] = errors = new List<string>();

        errors.Add(error);
        OnErrorsChanged(propertyName);
    }

    protected void ClearErrors(string propertyName)
    {
        if (_errors.Remove(propertyName))
            OnErrorsChanged(propertyName);
    }

    private void OnErrorsChanged(string propertyName)
    {
        ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        // HasErrors is computed, so it needs its own change notice after every add or removal.
        OnPropertyChanged(new PropertyChangedEventArgs(nameof(HasErrors)));
    }
}
