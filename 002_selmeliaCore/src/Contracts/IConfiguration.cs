/*
 * Supplies the two base addresses for the authentication and main APIs.
 */
using System;

namespace selmelia.Core.Contracts
{
    public interface IConfiguration
    {
        Uri AuthApiUrl { get; }
        Uri ApiUrl { get; }
    }
}
