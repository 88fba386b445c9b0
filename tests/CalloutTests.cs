/*
 * Tests drive ParksAbandonedVehicle the way the host does and check what it reports and spawns.
 * The stub API prints subtitles and notifications to the console, so the constructor redirects
 * Console output into a StringWriter that the tests read. pedData collects whatever the callout
 * passes to SetPedData, keyed by ped network id. Init and OnStart choose among several outcomes,
 * so two tests repeat them up to 300 times until every expected outcome has appeared, and then
 * assert that each one was seen.
 */
using CalloutAPI;
using CitizenFX.Core;
using RenraRa;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xunit;

// One class, so that no two tests share the redirected console at once.
public class CalloutTests
{
    private readonly StringWriter console = new StringWriter();
    private readonly Dictionary<int, ExpandoObject> pedData = new Dictionary<int, ExpandoObject>();

    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own empty StringWriter and
    /// pedData.
    /// </summary>
    public CalloutTests() => Console.SetOut(console);

    // As the host does: create the callout and hand in the player's data and SetPedData.
    private ParksAbandonedVehicle Handed(Callout.DepartmentArea area)
    {
        dynamic player = new ExpandoObject();
        player.Department = "LSPD";
        // The area is handed in as its int value, not as the enum itself.
        player.DepartmentArea = (int)area;
        return new ParksAbandonedVehicle { GetPlayerData = () => player, SetPedData = (id, data) => pedData[id] = data };
    }

    [Fact]
    public void OfferReachesTheHost()
    {
        var properties = typeof(ParksAbandonedVehicle).GetCustomAttribute<CalloutPropertiesAttribute>();
        Assert.Equal(("Abandoned Vehicle", "Brisavo", "1.1", Callout.Probability.Medium), (properties.Name, properties.Author, properties.Version, properties.Probability));
        var callout = new ParksAbandonedVehicle();
        Assert.Equal(("Abandoned/Suspiscious Vehicle", 2, 30f), (callout.ShortName, callout.ResponseCode, callout.StartDistance));
        Assert.StartsWith("A vehicle has been reported", callout.CalloutDescription);
    }

    [Fact]
    public async Task RequirementsAcceptTheThreeAreasAndRefuseAnyOther()
    {
        Assert.True(await Handed(Callout.DepartmentArea.Paleto_SP).CheckRequirements());
        Assert.True(await Handed(Callout.DepartmentArea.Los_Santos).CheckRequirements());
        Assert.True(await Handed(Callout.DepartmentArea.Sandy_Shores).CheckRequirements());
        // A cast value other than the three areas accepted above must be refused.
        Assert.False(await Handed((Callout.DepartmentArea)3).CheckRequirements());
    }

    [Theory]
    [InlineData(Callout.DepartmentArea.Paleto_SP, 0, 4)]
    [InlineData(Callout.DepartmentArea.Sandy_Shores, 4, 4)]
    [InlineData(Callout.DepartmentArea.Los_Santos, 8, 6)]
    public async Task InitSpawnsTheHuntleyAtASiteOfTheAreasOwnSlice(Callout.DepartmentArea area, int first, int count)
    {
        // Each area owns a fixed run of jobCoords: Paleto_SP indexes 0 to 3, Sandy_Shores 4 to 7,
        // and Los_Santos 8 to 13.
        var slice = new ParksAbandonedVehicle().jobCoords.Skip(first).Take(count).ToHashSet();
        var sites = new HashSet<Vector3>();
        var drivers = new HashSet<bool>();
        // The loop stops once every site of the slice has been seen and both the with-driver and
        // no-driver cases have occurred. If 300 runs still miss one, the asserts below fail.
        for (int i = 0; i < 300 && (sites.Count < count || drivers.Count < 2); i++)
        {
            var callout = Handed(area);
            await callout.Init();
            sites.Add(callout.Location);
            Assert.Equal(75f, callout.AreaRadius);
            var vehicle = callout.Spawned.OfType<Vehicle>().Single();
            Assert.Equal((VehicleHash.Huntley, callout.Location), (vehicle.Model, vehicle.Position));
            // SingleOrDefault gives null when no Ped was spawned, so the vehicle's Driver must be
            // that one ped or null. It throws if more than one ped was spawned.
            Assert.Equal(callout.Spawned.OfType<Ped>().SingleOrDefault(), vehicle.Driver);
            drivers.Add(vehicle.Driver != null);
        }
        Assert.Equal(slice, sites);
        Assert.Equal(2, drivers.Count);
        // The stub prints EndTextCommandPrint as a subtitle line with its duration, so this checks
        // the text Init shows.
        Assert.Contains("[subtitle 5000 ms] [CONTROL] Reports of a possibly abandoned vehicle", console.ToString());
    }

    [Fact]
    public async Task OnStartMarksTheVehicleThenMeetsTheDriverOrLocksTheEmptyVehicle()
    {
        bool fled = false, stayed = false, empty = false;
        for (int i = 0; i < 300 && !(fled && stayed && empty); i++)
        {
            var callout = Handed(Callout.DepartmentArea.Los_Santos);
            await callout.Init();
            var vehicle = callout.Spawned.OfType<Vehicle>().Single();
            var player = new Ped(PedHash.Cop01SMY, callout.Location);
            // The log is cleared so the notification asserted below can only come from this
            // OnStart, not from Init or from earlier runs.
            console.GetStringBuilder().Clear();
            callout.OnStart(player);
            Assert.True(vehicle.HasBlip);
            var driver = vehicle.Driver;
            // An occupied vehicle stays unlocked, and an empty one must be locked.
            Assert.Equal(driver == null ? VehicleLockStatus.Locked : VehicleLockStatus.Unlocked, vehicle.LockStatus);
            empty |= driver == null;
            if (driver != null)
            {
                Assert.Equal(new[] { false, false, true }, ((dynamic)pedData[driver.NetworkId]).drugsUsed);
                Assert.Contains("[notification] ~r~ The smell of Marijuana", console.ToString());
                // The stub sets FleeingFrom only through ReactAndFlee, so null means this driver
                // was never told to flee. Runs are collected until both cases occur.
                fled |= driver.Task.FleeingFrom == player;
                stayed |= driver.Task.FleeingFrom == null;
            }
        }
        Assert.True(fled && stayed && empty);
    }
}
