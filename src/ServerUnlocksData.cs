/*
 * Holds the automated_production time sent by the server, parsed by Json.NET.
 */
using System;
using Newtonsoft.Json;

public class ServerUnlocksData
{
    public DateTime automated_production;
}
