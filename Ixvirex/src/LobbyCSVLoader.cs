/*
 * Declares read-only accessors for lobby tables loaded from CSV, each a dictionary from a string
 * key to a row element type, so a consumer can depend on just the tables it uses. Reading a
 * missing key through a dictionary indexer throws KeyNotFoundException, while TryGetValue returns
 * false instead.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixvirex;

#region csv fields

        // Driver
        public interface IDriverCsv
        {
            Dictionary<string, DriverElement> DriverData { get; }
        }

        // DriverEffect
        public interface IDriverEffectCsv
        {
            Dictionary<string, DriverEffectElement> DriverEffectData { get; }
        }

        /// <summary>
        /// This one and IGrowCsv both yield GrowElement rows, but through differently named
        /// properties, so one class can implement both and serve two separate tables.
        /// </summary>
        public interface IGrowDriverCsv
        {
            Dictionary<string, GrowElement> GrowDriverData { get; }
        }

        // Tank
        public interface ITankCsv
        {
            Dictionary<string, TankDataElement> TankData { get; }
        }

        // Grow
        public interface IGrowCsv
        {
            Dictionary<string, GrowElement> GrowData { get; }
        }

        public interface IDecalCsv
        {
            Dictionary<string, DecalElement> DecalData { get; }
        }

        public interface IDriverComboCsv
        {
            Dictionary<string, DriverComboElement> DriverComboData { get; }
        }

#endregion
