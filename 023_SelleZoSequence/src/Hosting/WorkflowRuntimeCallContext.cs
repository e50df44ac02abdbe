namespace SelleZo.Sequence.Hosting {
    using SelleZo.Sequence.Utility;

    /// <summary>
    /// Represents per-call context pool accessible from Sequence Runtime.
    /// </summary>
    public abstract class WorkflowRuntimeCallContext {

        /// <summary>
        /// One static context shared by all threads; a derived class installs it through
        /// SetContext, and each call then delegates to it.
        /// </summary>
        private static WorkflowRuntimeCallContext callContext;

        /// <summary>
        /// When overridden in a derived class, gets the value associated with the specified data name.
        /// </summary>
        /// <param name="name">Data name.</param>
        /// <returns>Data value.</returns>
        protected abstract object GetDataCore(string name);

        /// <summary>
        /// When overridden in a derived class, sets a new value for the specified data name.
        /// </summary>
        /// <param name="name">Data name.</param>
        /// <param name="data">Data value.</param>
        protected abstract void SetDataCore(string name, object data);

        /// <summary>
        /// When overridden in a derived class, clears the value associated with the specified data name;
        /// </summary>
        /// <param name="name">Data name.</param>
        protected abstract void ClearDataCore(string name);

        /// <summary>
        /// When overridden in a derived class, determines whether the call context is available.
        /// </summary>
        /// <returns>True if this context is available. False - otherwise.</returns>
        protected abstract bool IsAvailableCore();

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowRuntimeCallContext"/> class.
        /// </summary>
        protected WorkflowRuntimeCallContext() { }

        /// <summary>
        /// Determines whether the call context is available.
        /// </summary>
        /// <returns>True if this context is available. False - otherwise.</returns>
        public static bool IsAvailable() {
            // False until a context is registered, and also when the registered context reports
            // itself unavailable.
            return (callContext != null) && callContext.IsAvailableCore();
        }

        /// <summary>
        /// Gets the value associated with the specified data name.
        /// </summary>
        /// <param name="name">Data name.</param>
        /// <returns>Data value.</returns>
        public static T GetData<T>(string name) {
            // Throws when no context is available, unlike TryGetData, which returns false.
            EnsureState();

            T data = default(T);
            TryGetData<T>(name, out data);

            return data;
        }

        /// <summary>
        /// Sets a new value for the specified data name.
        /// </summary>
        /// <param name="name">Data name.</param>
        /// <param name="data">Data value.</param>
        public static void SetData<T>(string name, T data) {
            EnsureState();

            TrySetData<T>(name, data);
        }

        /// <summary>
        /// Clears the value associated with the specified data name.
        /// </summary>
        /// <param name="name">Data name.</param>
        public static void ClearData(string name) {
            EnsureState();

            TryClearData(name);
        }

        /// <summary>
        /// Gets the value associated with the specified data name.
        /// </summary>
        /// <param name="name">Data name.</param>
        /// <param name="data">Data value.</param>
        /// <returns>True if retrieval of the data value was successfull. False - otherwise.</returns>
        public static bool TryGetData<T>(string name, out T data) {
            data = default(T);
            if (IsAvailable()) {
                // The cast throws InvalidCastException on a type mismatch; a null stored value
                // with a value-type T throws NullReferenceException.
                data = (T)callContext.GetDataCore(name);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets a new value for the specified data name.
        /// </summary>
        /// <param name="name">Data name.</param>
        /// <param name="data">Data value.</param>
        /// <returns>True if setting of the data value was successfull. False - otherwise.</returns>
        public static bool TrySetData<T>(string name, T data) {
            if (IsAvailable()) {
                callContext.SetDataCore(name, data);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Clears the value associated with the specified data name.
        /// </summary>
        /// <param name="name">Data name.</param>
        /// <returns>True if clearing of the data value was successfull. False - otherwise.</returns>
        public static bool TryClearData(string name) {
            if (IsAvailable()) {
                callContext.ClearDataCore(name);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Registers call context to be used by Runtime call context facility.
        /// </summary>
        /// <param name="context">Call context to register.</param>
        protected void SetContext(WorkflowRuntimeCallContext context) {
            // Replaces the context for every caller, and passing null disables it; any instance
            // can install any context, including another one.
            callContext = context;
        }

        private static void EnsureState() {
            if (!IsAvailable()) {
                throw ThrowUtil.WorkflowRuntimeCallContextIsNotAvailable();
            }
        }
    }
}
