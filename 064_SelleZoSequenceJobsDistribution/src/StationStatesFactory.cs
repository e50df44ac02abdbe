/*
 * Looks up station-state factories by display name. The static constructor scans the assembly that
 * defines IStationStatesFactory for concrete implementations and keys each by its DisplayName
 * attribute. Get creates a new instance on every call through Activator, which needs a public
 * parameterless constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JetBrains.Annotations;

namespace SelleZo.Sequence.Jobs.Distribution
{
    [PublicAPI]
    internal static class StationStatesFactory
    {
        private static readonly Dictionary<string, Func<IStationStatesFactory>> factories;

        static StationStatesFactory()
        {
            factories = typeof(IStationStatesFactory).Assembly
                .GetTypes()
                .Where(t => t.IsClass && !t.IsAbstract && typeof(IStationStatesFactory).IsAssignableFrom(t))
                .ToDictionary(
                    t => (t.GetCustomAttributes(typeof(DisplayNameAttribute), false).FirstOrDefault() as DisplayNameAttribute).DisplayName,
                    t => new Func<IStationStatesFactory>(() => (IStationStatesFactory)Activator.CreateInstance(t)));
        }

        public static IStationStatesFactory Get(StationStatesName stationStatesName)
        {
            if (factories.TryGetValue(stationStatesName.Name, out var stationStatesFactory))
            {
                return stationStatesFactory();
            }

            throw new ArgumentException($"{nameof(StationStatesFactory)} with the name '{stationStatesName.Name}' doesn't exist.");
        }
    }
}
