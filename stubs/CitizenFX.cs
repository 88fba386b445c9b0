// Stand-in for CitizenFX.Core, FiveM's client API: entities live in memory, and what the game would draw
// (subtitles, notifications) or log goes to the console.
using System;

namespace CitizenFX.Core
{
    public record struct Vector3(float X, float Y, float Z);

    public enum VehicleHash { Huntley }

    public enum VehicleSeat { Driver }

    public enum VehicleLockStatus { Unlocked, Locked }

    public enum PedHash { Beach01AMY, Hippie01AMY, Hillbilly01AMM, Tourist01AFY, Cop01SMY }

    public abstract class Entity(Vector3 position)
    {
        private static int lastNetworkId;

        public int NetworkId { get; } = ++lastNetworkId;
        public Vector3 Position { get; set; } = position;
    }

    public class Ped(PedHash model, Vector3 position) : Entity(position)
    {
        public PedHash Model { get; } = model;
        public Tasks Task { get; } = new Tasks();

        public void SetIntoVehicle(Vehicle vehicle, VehicleSeat seat)
        {
            // Any seat is treated as the driver's seat here, and the ped only takes the vehicle's
            // position, whereas FiveM seats the ped in the seat given.
            vehicle.Driver = this;
            Position = vehicle.Position;
        }
    }

    public class Tasks
    {
        public Ped FleeingFrom { get; private set; }

        /// <summary>
        /// Only records the ped, whereas in the game the ped actually reacts and flees.
        /// </summary>
        public void ReactAndFlee(Ped ped) => FleeingFrom = ped;
    }

    public class Vehicle(VehicleHash model, Vector3 position) : Entity(position)
    {
        public VehicleHash Model { get; } = model;
        public Ped Driver { get; set; }
        public bool HasBlip { get; private set; }
        public VehicleLockStatus LockStatus { get; set; }

        public void AttachBlip() => HasBlip = true;
    }

    public static class Debug
    {
        public static void WriteLine(string message) => Console.WriteLine(message);
    }
}

namespace CitizenFX.Core.Native
{
    public static class API
    {
        private static string text;

        public static void BeginTextCommandPrint(string entry) => text = "";

        public static void SetNotificationTextEntry(string entry) => text = "";

        public static void AddTextComponentSubstringPlayerName(string component) => text += component;

        public static void AddTextComponentString(string component) => text += component;

        public static void EndTextCommandPrint(int duration, bool drawImmediately) => Console.WriteLine($"[subtitle {duration} ms] {text}");

        public static void DrawNotification(bool blink, bool saveToBrief) => Console.WriteLine($"[notification] {text}");
    }
}
