/*
 * Tracks two deadlines per station, when a heartbeat must next be sent and when one must next
 * arrive, and reports stations through two events. Start launches two long-running loops over the
 * shared table. One loop removes stations whose expected arrival has passed and raises
 * HeartbeatTimeout. The other raises SendHeartbeat when sends are due. Receive and the Send
 * overloads push the deadlines forward by the heartbeat timeout. Dispose cancels both loops and
 * turns later Start calls into no-ops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SelleZo.Sequence.Jobs.Distribution
{
	sealed class Heartbeat : IDisposable
	{
		readonly TimingOptions timingOptions;
		/// <summary>
		/// Keys are matched with the supplied comparer, not by reference.
		/// </summary>
		readonly ThreadSafeResource<Dictionary<IStationDetails, HeartbeatData>> heartbeats;
		readonly CancellationTokenSource monitorTaskCancellationToken;
		Action startAction;
		bool isDisposed;

		DateTime nextSend;

		public event Action<IEnumerable<IStationDetails>> HeartbeatTimeout;

		public event Action<IEnumerable<IStationDetails>> SendHeartbeat;

		public Heartbeat(TimingOptions timingOptions, IStationDetailsComparer stationDetailsComparer)
		{
			this.timingOptions = timingOptions ?? throw new ArgumentNullException(nameof(timingOptions));
			startAction = DoStart;
			heartbeats = new ThreadSafeResource<Dictionary<IStationDetails, HeartbeatData>>(new Dictionary<IStationDetails, HeartbeatData>(stationDetailsComparer));
			monitorTaskCancellationToken = new CancellationTokenSource();
		}

		public void Start()
		{
			startAction();
		}

		void DoStart()
		{
			Task.Factory.StartNew(MonitorReceived, monitorTaskCancellationToken.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
			Task.Factory.StartNew(MonitorSend, monitorTaskCancellationToken.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
		}

		void DontStart()
		{
		}

		public void Remove(IStationDetails station)
		{
			heartbeats.Write((w) => w.Remove(station));
		}

		/// <summary>
		/// An unknown station is added first. Its next expected arrival becomes now plus the
		/// timeout, so a call at t=0 with a 30 s timeout gives t=30 s.
		/// </summary>
		public void Receive(IStationDetails station)
		{
			heartbeats.Write((w) =>
			{
				if (!w.TryGetValue(station, out HeartbeatData data))
				{
					data = HeartbeatData.Empty;
					w[station] = data;
				}

				w[station] = data.Received(GetNextDateTime());
			});
		}

		public void Send()
		{
			heartbeats.Write((w) =>
			{
				DateTime next = GetNextDateTime();

				// Iterates a snapshot so the dictionary can be written inside the loop.
				foreach (var station in w.ToList())
				{
					w[station.Key] = station.Value.Sent(next);
				}
			});
		}

		public void Send(params IStationDetails[] stations) => Send((IEnumerable<IStationDetails>)stations);

		public void Send(IEnumerable<IStationDetails> stations)
		{
			heartbeats.Write((w) =>
			{
				foreach (var station in stations)
				{
					if (!w.TryGetValue(station, out HeartbeatData data))
					{
						data = HeartbeatData.Empty;
						w[station] = data;
					}

					w[station] = data.Sent(GetNextDateTime());
				}
			});
		}

		DateTime GetNextDateTime() => DateTime.UtcNow + timingOptions.HeartbeatTimeout;

		Task MonitorReceived()
		{
			return Monitor(monitorTaskCancellationToken, timingOptions.HeartbeatMonitorInterval, () =>
			{
				heartbeats.ReadUpgradable((u) =>
				{
					DateTime now = DateTime.UtcNow;

					// A station added only through Send keeps NextExpectedReceive at
					// DateTime.MinValue. It therefore times out on the first pass unless Receive
					// was called for it.
					var timedOut = u.Where((item) => item.Value.NextExpectedReceive <= now).Select((i) => i.Key).ToList();

					if (timedOut.Count > 0)
					{
						heartbeats.Write((w) =>
						{
							timedOut.ForEach((station) => w.Remove(station));
						});

						// Raised on a pool thread, so handlers do not block this loop.
						Task.Run(() =>
						{
							HeartbeatTimeout?.Invoke(timedOut);
						});
					}
				});
			});
		}

		Task MonitorSend()
		{
			nextSend = DateTime.UtcNow;

			return Monitor(monitorTaskCancellationToken, timingOptions.HeartbeatMonitorInterval, () =>
			{
				heartbeats.Read((r) =>
				{
					DateTime now = DateTime.UtcNow;

					// Looks one interval ahead so a send due before the next pass is raised now
					// rather than late. Selecting a station leaves its NextSend unchanged; only
					// Send moves it.
					var sendToStations = r.Where((item) => item.Value.NextSend <= now + timingOptions.HeartbeatMonitorInterval).
					Select((i) => i.Key).
					ToList();

					// Also fires on the table-wide deadline, even with an empty list. With a 10 s
					// timeout and 1 s interval, the first pass fires because nextSend starts at
					// now, and the next fires at about 9 s.
					if (sendToStations.Count > 0 || nextSend <= now + timingOptions.HeartbeatMonitorInterval)
					{
						nextSend = now.Add(timingOptions.HeartbeatTimeout);
						Task.Run(() => SendHeartbeat?.Invoke(sendToStations));
					}
				});
			});
		}

		static Task Monitor(CancellationTokenSource cancellationToken, TimeSpan interval, Action action)
		{
			// Runs action at most once per interval. If the action finished early, a delay for the
			// rest of the interval is chained to a new Monitor call. If it overran, the loop runs
			// it again at once. Cancellation is checked before each run.
			for (bool firstTime = true; !cancellationToken.IsCancellationRequested && firstTime; firstTime = true)
			{
				firstTime = false;
				DateTime next = DateTime.UtcNow + interval;
				action();
				TimeSpan left = next - DateTime.UtcNow;

				if (left > TimeSpan.Zero)
				{
					// ContinueWith runs even when the delay is canceled; the new call then sees
					// the cancellation and returns a completed task.
					return Task.Delay(left, cancellationToken.Token).ContinueWith((t) => Monitor(cancellationToken, interval, action));
				}
			}

			return Task.CompletedTask;
		}

		void Dispose(bool disposing)
		{
			if (!isDisposed)
			{
				if (disposing)
				{
					startAction = DontStart;
					monitorTaskCancellationToken.Cancel();
				}

				isDisposed = true;
			}
		}

		public void Dispose()
		{
			Dispose(true);
		}

		class HeartbeatData
		{
			public DateTime NextSend { get; }

			public DateTime NextExpectedReceive { get; }

			/// <summary>
			/// With both deadlines at MinValue, a new entry is due for sending and already past its
			/// expected arrival.
			/// </summary>
			public static HeartbeatData Empty { get; } = new HeartbeatData(DateTime.MinValue, DateTime.MinValue);

			private HeartbeatData(DateTime nextSend, DateTime nextExpectedReceive)
			{
				NextSend = nextSend;
				NextExpectedReceive = nextExpectedReceive;
			}

			public HeartbeatData Received(DateTime nextExpectedReceive) => new HeartbeatData(NextSend, nextExpectedReceive);

			public HeartbeatData Sent(DateTime nextSend) => new HeartbeatData(nextSend, NextExpectedReceive);
		}
	}
}
