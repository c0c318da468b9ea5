/*
 * Contract returning a total price and a list of string, int, string parameter tuples.
 */
using System;
using System.Collections.Generic;

namespace RaldaVio.SDK
{
    public interface IPriceConfig
    {
        int GetTotalPrice();
        List<Tuple<string, int, string>> ParametersInfo();
    }
}
