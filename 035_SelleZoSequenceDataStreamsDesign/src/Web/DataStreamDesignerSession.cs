/*
 * One user's editing session over a data stream. The constructor asks the provider's
 * IDataStreamDesignService for an edit context, DataStream reads the root element from it under a
 * read lock, and Save submits its changes under a write lock, so reads never overlap a submit.
 * Disposing releases the edit context and the lock.
 */
using SelleZo.Sequence.DataStreams.Runtime;
using System;
using System.Threading;

namespace SelleZo.Sequence.DataStreams.Design.Web
{
	internal sealed class DataStreamDesignerSession : IDataStreamDesignerSession, IDisposable
	{
		private ReaderWriterLockSlim readWriterLock;
		private bool disposedValue;

		internal DataStreamDesignerSession(DataStream dataStream, IServiceProvider provider)
		{
			if (dataStream == null)
			{
				throw new ArgumentNullException("dataStream");
			}

			if (provider == null)
			{
				throw new ArgumentNullException("provider");
			}

			this.Provider = provider;
			readWriterLock = new ReaderWriterLockSlim();

			//initialize session			
			IDataStreamDesignService svc = (IDataStreamDesignService)provider.GetService(typeof(IDataStreamDesignService));
			// The design service comes from the provider, so the provider must offer
			// IDataStreamDesignService for the edit context to be created.
			this.EditContext = svc.RequestEditContext(dataStream);
		}

		private DataStreamEditContext EditContext { get; }

		public DataStream DataStream
		{
			get
			{
				readWriterLock.EnterReadLock();

				try
				{
					return (DataStream)EditContext.RootDataStreamElement;
				}
				finally
				{
					readWriterLock.ExitReadLock();
				}
			}
		}

		private IServiceProvider Provider { get; }
		
		public void Save()
		{
			readWriterLock.EnterWriteLock();

			try
			{				
				this.EditContext.SubmitChanges();
			}
			finally
			{
				readWriterLock.ExitWriteLock();
			}
		}

		private void Dispose(bool disposing)
		{
			// The disposedValue flag makes every Dispose call after the first do nothing.
			if (!disposedValue)
			{
				if (disposing)
				{
					this.EditContext.Dispose();

					if (readWriterLock != null)
					{
						readWriterLock.Dispose();
					}
				}

				disposedValue = true;
			}
		}

		public void Dispose()
		{
			Dispose(true);
		}
	}
}
