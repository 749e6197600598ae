using UnityEngine;
using System.Linq;

/// <summary>
/// Defines the common API for all data binding components used with 
/// the BindingManager.
/// 
/// Note that all classes implementing this interface automatically register
/// with the BindingManager and are managed automatically by it. No need
/// to add any components manually.
/// 
/// See:
/// BindingManager
/// dfDataBindingComponentBase
/// dfDataBinding
/// dfDataExpressionPropertyBinding
/// dfDataExpressionBinding
/// </summary>
public interface IDataBindingComponent
{
    /// <summary>
    /// Retrieves whether this component is currently bound or not
    /// </summary>
    bool IsBound { get; }

    /// <summary>
    /// Binds this data component to its data sources and targets
    /// </summary>
    void Bind();

    /// <summary>
    /// Tears down all data bindings for this component
    /// </summary>
    void Unbind();

}

/// <summary>
/// This interface defines a common API used by all 
/// IObservableValueSource objects.
/// </summary>
public interface IObservableValue
{
    /// <summary>
    /// Retrieves the latest value for this observable value, or returns the
    /// previously cached value if the implementing class does not accept
    /// external updates (AcceptsUpdates == false)
    /// </summary>
    object Value { get; }

    /// <summary>
    /// Gets whether the value has changed since the last read from this
    /// IObservableValueSource. This property always returns true if the
    /// AcceptsUpdates property is false.
    /// </summary>
    bool HasChanged { get; }

}
