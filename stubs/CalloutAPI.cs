// Stand-in for CalloutAPI, the host that runs callouts in FiveM's game client: the members the callout calls,
// with what the call set up kept in memory where the host (example/, tests/) can read it.
using CitizenFX.Core;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Threading.Tasks;

namespace CalloutAPI
{
    [AttributeUsage(AttributeTargets.Class)]
    public class CalloutPropertiesAttribute(string name, string author, string version, Callout.Probability probability) : Attribute
    {
        public string Name { get; } = name;
        public string Author { get; } = author;
        public string Version { get; } = version;
        public Callout.Probability Probability { get; } = probability;
    }

    public abstract class Callout
    {
        public enum Probability { Medium }

        public enum DepartmentArea { Paleto_SP, Los_Santos, Sandy_Shores }

        private static readonly Random random = new Random();

        public string ShortName;
        public string CalloutDescription;
        public int ResponseCode;
        public float StartDistance;

        // Handed in by the host.
        public Func<dynamic> GetPlayerData;
        public Action<int, ExpandoObject> SetPedData;

        public Vector3 Location { get; private set; }
        public float AreaRadius { get; private set; }
        public List<Entity> Spawned { get; } = new List<Entity>();

        public abstract Task<bool> CheckRequirements();
        public abstract Task Init();
        public abstract void OnStart(Ped player);

        protected void InitBase(Vector3 location) => Location = location;

        protected void OnAccept(float radius) => AreaRadius = radius;

        protected Task<Vehicle> SpawnVehicle(VehicleHash model, Vector3 position) => Spawn(new Vehicle(model, position));

        protected Task<Ped> SpawnPed(PedHash model, Vector3 position) => Spawn(new Ped(model, position));

        /// <summary>
        /// Spawn only records the entity in Spawned and hands it back as an already completed task,
        /// so no model loading or game-world creation takes place, unlike the in-game host.
        /// </summary>
        private Task<T> Spawn<T>(T entity) where T : Entity
        {
            Spawned.Add(entity);
            return Task.FromResult(entity);
        }

        protected PedHash GetRandomPed() => (PedHash)random.Next(Enum.GetValues<PedHash>().Length);
    }
}
