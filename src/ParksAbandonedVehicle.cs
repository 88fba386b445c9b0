/*
 * A callout for players in the Paleto_SP, Los_Santos or Sandy_Shores department areas: it picks a
 * site from a fixed coordinate table, spawns a Huntley there, and half the time seats a random ped
 * as driver. CheckRequirements limits the callout by area. Init chooses the site, spawns the
 * entities and calls OnAccept. OnStart then works on the vehicle and suspect that Init stored in
 * fields. driverChance is state shared by Init and OnStart, so OnStart relies on Init having run
 * first.
 */
using CalloutAPI;
using CitizenFX.Core;
using CitizenFX.Core.Native;
using System;
using System.Dynamic;
using System.Threading.Tasks;

namespace RenraRa
{
    [CalloutProperties("Abandoned Vehicle", "Brisavo", "1.1", Callout.Probability.Medium)]
    public class ParksAbandonedVehicle : Callout
    {
        /// <summary>
        /// Index into jobCoords set in Init; if no area branch matches, it keeps its previous
        /// value, which starts at 0.
        /// </summary>
        private int jobSelect;
        /// <summary>
        /// 0 means a driver was spawned and 1 means the vehicle is empty; Init sets it and OnStart
        /// reads it again.
        /// </summary>
        private int driverChance;

        private Vector3 jobLocation;

        private Ped suspect;
        private Vehicle vehicle;
        private Random random = new Random();
        private Random drown = new Random();
        /// <summary>
        /// Sites are grouped by department area, so the order of entries matters to the index
        /// ranges used in Init.
        /// </summary>
        public Vector3[] jobCoords = new Vector3[]
        {
            new Vector3(507.261f, 973.398f, 207.954f),
            new Vector3(-180.02f, 1888.205f, 197.7f),
            new Vector3(-1210.564f, 4301.82f, 75.888f),
            new Vector3(-51.769f, 4557.591f, 120.916f),
            new Vector3(2339.398f, 3108.246f, 47.815f),
            new Vector3(1577.36f, 3356.682f, 37.246f),
            new Vector3(321.094f, 3412.993f, 36.396f),
            new Vector3(217.139f, 2786.937f, 45.354f),
            new Vector3(-1506.083f, -837.038f, 13.669f),
            new Vector3(-2110.391f, -294.189f, 12.751f),
            new Vector3(-734.36f, -270.146f, 36.645f),
            new Vector3(-808.666f, -190.456f, 37.104f),
            new Vector3(-791.667f, 36.324f, 47.762f),
            new Vector3(-746.926f, 284.694f, 84.973f)
        };

        public ParksAbandonedVehicle()
        {
            ShortName = "Abandoned/Suspiscious Vehicle";
            CalloutDescription = "A vehicle has been reported to have been in the same location for a number of hours. It's not clear if its abandoned or if anyone is with it. " +
                "\nAttend the location and investigate.";
            ResponseCode = 2;
            StartDistance = 30f;
        }

        /// <summary>
        /// Returns true only for the three listed department areas and false for every other area.
        /// </summary>
        public async override Task<bool> CheckRequirements()
        {
            dynamic playerData = GetPlayerData();
            Callout.DepartmentArea DepartmentArea = (Callout.DepartmentArea)playerData.DepartmentArea;
            Debug.WriteLine("Department =" + playerData.Department);
            if (DepartmentArea == Callout.DepartmentArea.Paleto_SP)
            {
                return true;
            }
            if (DepartmentArea == Callout.DepartmentArea.Los_Santos)
            {
                return true;
            }
            if (DepartmentArea == Callout.DepartmentArea.Sandy_Shores)
            {
                return true;
            }
            return false;
        }

        public async override Task Init()
        {
            Callout.DepartmentArea DepartmentArea = (Callout.DepartmentArea)GetPlayerData().DepartmentArea;
            // Random.Next excludes its upper bound, so each area draws from its own slice of
            // jobCoords: Paleto_SP gets 0–3, Sandy_Shores 4–7 and Los_Santos 8–13. The slices must
            // stay within the 14 entries, so adding sites means moving these bounds.
            if (DepartmentArea == Callout.DepartmentArea.Paleto_SP)
            {
                jobSelect = random.Next(0,4);
            }
            if (DepartmentArea == Callout.DepartmentArea.Los_Santos)
            {
                jobSelect = random.Next(8,14);
            }
            if (DepartmentArea == Callout.DepartmentArea.Sandy_Shores)
            {
                jobSelect = random.Next(4,8);
            }
            jobLocation = jobCoords[jobSelect];
            InitBase(jobLocation);
            Debug.WriteLine("JobSelect: " + jobSelect);
            ShortName = "Abandoned/Suspiscious Vehicle";
            CalloutDescription = "A vehicle has been reported to have been in the same location for a number of hours. It's not clear if its abandoned or if anyone is with it. " +
                "\nAttend the location and investigate.";
            ResponseCode = 2;     
            DrawSubtitle("[CONTROL] Reports of a possibly abandoned vehicle, any unit to deal please?", 5000);
            // Next(0,2) yields 0 or 1, so a driver appears on half of the draws.
            driverChance = random.Next(0, 2);
            vehicle = await SpawnVehicle(VehicleHash.Huntley, jobLocation);
            if (driverChance == 0)
            {
                // The ped spawns at the vehicle's position and is then put in the driver seat, so
                // suspect is assigned only when driverChance is 0.
                suspect = await SpawnPed(GetRandomPed(), jobLocation);
                suspect.SetIntoVehicle(vehicle, VehicleSeat.Driver);
            }           
            OnAccept(75f);
        }

        /// <summary>
        /// Uses the vehicle and, when driverChance is 0, the suspect assigned in Init.
        /// </summary>
        public override void OnStart(Ped player)
        {
            vehicle.AttachBlip();
            if (driverChance == 0)
            {
                dynamic suspectdata = new ExpandoObject();
                // Marks the third drugsUsed entry true for the suspect, which fits the marijuana
                // message shown below.
                suspectdata.drugsUsed = new[] { false, false, true };
                SetPedData(suspect.NetworkId, suspectdata);
                // Next(0,3) yields 0, 1 or 2, so the suspect flees from the player in one case out
                // of three; the notification appears either way.
                if (random.Next(0, 3) == 0)
                {
                    suspect.Task.ReactAndFlee(player);
                    Notification("~r~ The smell of Marijuana emmanates from the car.");
                }
                else
                {
                    Notification("~r~ The smell of Marijuana emmanates from the car.");
                }
            }
            else 
            { 
                // When there is no driver, the empty vehicle is locked instead.
                vehicle.LockStatus = VehicleLockStatus.Locked; 
            }
          
        }

        //Misc methods used to draw subtitles and popup notifications
        private void DrawSubtitle(string message, int dur)
        {
            // The "STRING" entry lets the message be passed as a substring component; dur is in
            // milliseconds, as with the 5000 passed from Init.
            API.BeginTextCommandPrint("STRING");
            API.AddTextComponentSubstringPlayerName(message);
            API.EndTextCommandPrint(dur, false);
        }

        private void Notification(string message)
        {
            // Uses the same "STRING" entry pattern for a feed notification; the ~r~ prefix in the
            // messages is a GTA text colour code.
            API.SetNotificationTextEntry("STRING");
            API.AddTextComponentString(message);
            API.DrawNotification(false, false);
        }
    }
}
