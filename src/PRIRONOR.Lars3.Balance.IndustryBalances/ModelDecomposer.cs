/*
 * Decides from its suffix whether a system model string names an approved model: true for endings
 * "/A", "/M" or "/AC". Null or empty input throws ArgumentNullException.
 */
using System;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Sics.Balance;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.IndustryBalances
{
    public class ModelDecomposer : IBalanceModelDecomposer, ISharedExtension
    {
        public bool IsApprovedModel(string systemModel)
        {
            if (string.IsNullOrEmpty(systemModel))
            {
                throw new ArgumentNullException();
            }

            return systemModel.EndsWith("/A")
                || systemModel.EndsWith("/M")
                || systemModel.EndsWith("/AC");
        }
    }
}
