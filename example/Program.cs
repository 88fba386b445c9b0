// The start: plays the host's part (CalloutAPI in FiveM's game client) for one call of the callout.
using CalloutAPI;
using CitizenFX.Core;
using RenraRa;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Reflection;

// args[0] names the area and args[1] the department. Enum.Parse throws if args[0] is not a
// DepartmentArea.
var area = Enum.Parse<Callout.DepartmentArea>(args[0]);
var properties = typeof(ParksAbandonedVehicle).GetCustomAttribute<CalloutPropertiesAttribute>();
Console.WriteLine($"Callout: {properties.Name} {properties.Version} by {properties.Author}, probability {properties.Probability}");

dynamic playerData = new ExpandoObject();
playerData.Department = args[1];
playerData.DepartmentArea = area;
var pedData = new Dictionary<int, ExpandoObject>();
// Both delegates are set before any call, as the host does, so the callout can read the player and
// store ped data.
var callout = new ParksAbandonedVehicle { GetPlayerData = () => playerData, SetPedData = (id, data) => pedData[id] = data };
if (!await callout.CheckRequirements())
{
    Console.WriteLine($"Refused: the callout is not offered to area {area}.");
    return;
}

await callout.Init();
Console.WriteLine($"Code {callout.ResponseCode}: {callout.ShortName}\n{callout.CalloutDescription}");
Console.WriteLine($"Location {callout.Location}, area marked within {callout.AreaRadius} m");

// Init has set Location by now, so the player starts at the scene when OnStart runs.
var player = new Ped(PedHash.Cop01SMY, callout.Location);
callout.OnStart(player);
// Single throws unless exactly one Vehicle was spawned.
var vehicle = callout.Spawned.OfType<Vehicle>().Single();
Console.WriteLine($"Vehicle {vehicle.Model} at {vehicle.Position}, {vehicle.LockStatus}, blip: {vehicle.HasBlip}");
var driver = vehicle.Driver;
// Init sometimes spawns no driver, and then there is no ped data to print.
if (driver != null)
{
    // OnStart stores the driver's data through SetPedData, keyed by the driver's NetworkId.
    dynamic data = pedData[driver.NetworkId];
    Console.WriteLine($"Driver {driver.Model}, drugsUsed: {string.Join(", ", data.drugsUsed)}, flees from the player: {driver.Task.FleeingFrom == player}");
}
