/*
 * Holds one balance model's designation, part number and type data sets, and picks the sets that
 * fit a hardware id. Sets are added internally one at a time. TypeDataSetsByHwId walks them in
 * insertion order and keeps those that Filter accepts. Filter compares each set's Tdnr cluster
 * with the value the static table gives for that id.
 */
using System;
using System.Collections.Generic;

namespace PRIRONOR.Lars3.Balance.BaseClasses.TypeData
{
    public class BalanceModel
    {
        private readonly List<TypeDataSet> _allTypeDataSets;

        public string Designation { get; }

        public string PartNumber { get; }

        public IReadOnlyCollection<TypeDataSet> AllTypeDataSets
        {
            get { return _allTypeDataSets; }
        }

        internal BalanceModel(string designation, string partNumber)
        {
            _allTypeDataSets = new List<TypeDataSet>();

            Designation = designation;
            PartNumber = partNumber;
        }

        internal void AddTypeDataSet(TypeDataSet typeDataSet)
        {
            if (typeDataSet == null)
            {
                throw new ArgumentNullException(nameof(typeDataSet));
            }

            _allTypeDataSets.Add(typeDataSet);
        }

        public IList<TypeDataSet> TypeDataSetsByHwId(string hwId)
        {
            var result = new List<TypeDataSet>();
            foreach (var typeDataSet in AllTypeDataSets)
            {
                if (Filter(typeDataSet, hwId))
                {
                    result.Add(typeDataSet);
                }
            }
            return result;
        }

        /// <summary>
        /// A hardware id with no entry in the table accepts every set. An id with an entry accepts
        /// only sets whose Tdnr cluster equals that entry.
        /// </summary>
        public bool Filter(TypeDataSet typeDataSet, string hwId)
        {
            return !HwTdnrKeyByHwId.ContainsKey(hwId) || HwTdnrKeyByHwId[hwId] == typeDataSet.Tdnr.Cluster;
        }

        /// <summary>
        /// Keys are hardware ids and values are the cluster numbers that Filter compares against.
        /// </summary>
        private static readonly IDictionary<string, int> HwTdnrKeyByHwId = new Dictionary<string, int>
        {
            { "77000100", 26 }, { "77000101", 26 },
            { "77000110", 42 }, { "77000111", 42 }, { "77000112", 48 }, { "77000113", 48 }, 
            { "77000115", 59 }, { "77000116", 59 }, { "77000117", 63 },
            { "77000118", 64 },
            { "77000119", 66 }, { "77000120", 66 }
        };
    }
}
