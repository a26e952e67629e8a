using System.Collections.Generic;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.DeviceProperties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.BoardExchange.Data
{
    /// <summary>
    /// One value a new board must get: the value DSM holds for the titrator, the value the board
    /// has now and the value that is written (the DSM value unless the technician changes it).
    /// </summary>
    public class BoardExchangeData : IBoardExchangeData
    {
        /// <summary>
        /// Gets the value DSM holds; shown only.
        /// </summary>
        public SingleStringBaseDeviceProperty DsmValue { get; }

        /// <summary>
        /// Gets the value read from the board.
        /// </summary>
        public SingleStringBaseDeviceProperty ActualValue { get; }

        /// <summary>
        /// Gets the value written to the board.
        /// </summary>
        public SingleStringBaseDeviceProperty NewValue { get; }

        /// <inheritdoc/>
        public string PropertyName
        {
            get { return NewValue.PropertyName; }
        }

        /// <inheritdoc/>
        public IReadOnlyList<SingleStringBaseDeviceProperty> Properties
        {
            get { return new[] { ActualValue, NewValue }; }
        }

        /// <inheritdoc/>
        public bool HasErrors
        {
            get { return NewValue.HasErrors; }
        }

        /// <inheritdoc/>
        public bool HasUnsavedData
        {
            get { return NewValue.NewValue != ActualValue.CurrentValue; }
        }

        /// <summary>
        /// Gets whether DSM holds a value for the board.
        /// </summary>
        public bool IsInitialDataValid
        {
            get { return !string.IsNullOrEmpty(DsmValue.CurrentValue); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BoardExchangeData"/> class.
        /// </summary>
        /// <param name="dsmValue">The value DSM holds, shown only.</param>
        /// <param name="actualValue">The value read from the board (its address is read).</param>
        /// <param name="newValue">The value written to the board (its address is written); it starts with the DSM value.</param>
        public BoardExchangeData(DeviceBaseProperty dsmValue, SingleStringBaseDeviceProperty actualValue, SingleStringBaseDeviceProperty newValue)
        {
            DsmValue = new SingleStringDeviceProperty(dsmValue);
            ActualValue = actualValue;
            NewValue = newValue;
        }

        /// <inheritdoc/>
        public void Reset()
        {
            NewValue.Reset();
        }

        /// <summary>
        /// No factory value belongs to this data.
        /// </summary>
        public SingleStringBaseDeviceProperty GetNewFactoryDevicePropertyIfExchanged()
        {
            return null;
        }
    }
}
