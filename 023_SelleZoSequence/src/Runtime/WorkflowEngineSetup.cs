/*
 * Holds the settings used to set up an engine: a configuration name defaulting to
 * "sequence.engine", an optional configuration file and the engine type. Deriving from
 * MarshalByRefObject lets another application domain use it by reference.
 */
namespace SelleZo.Sequence.Runtime
{
	using SelleZo.Sequence.Hosting;
	using SelleZo.Sequence.Utility;

	using System;

	public sealed class WorkflowEngineSetup : MarshalByRefObject
	{
		internal WorkflowEngineSetup()
		{
            this.configurationName = "sequence.engine";
            this.configurationFile = null;
		}

        public string ConfigurationName
		{
			get
			{
				return this.configurationName;
			}

			set
			{
				// Null or empty names are rejected; ConfigurationFile, in contrast, accepts null.
				Guard.ArgumentNotNullOrEmpty("value", value);
                this.configurationName = value;
			}
		}

        public string ConfigurationFile
		{
            get
            {
                return this.configurationFile;
            }

            set
            {
                this.configurationFile = value;
            }
		}

		public Type EngineType
		{
            get
            {
                return this.engineType;
            }

            set
            {
				Guard.ArgumentNotNull("value", value);
                this.engineType = value;
            }
		}
        
        string configurationName;
        string configurationFile;
		Type engineType;
	}
}
