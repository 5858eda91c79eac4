/*
 * Vehicle kinds alternate by value: odd values 1 to 9 are PASSENGERCAR1 to PASSENGERCAR5, and even
 * values 2 to 10 are TRUCK1 to TRUCK5.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
    public enum EM_VEHICLE_TYPE
    {
        EM_VEHICLE_TYPE_UNKNOWN = 0,
        EM_VEHICLE_TYPE_PASSENGERCAR1 = 1,
        EM_VEHICLE_TYPE_TRUCK1 = 2,
        EM_VEHICLE_TYPE_PASSENGERCAR2 = 3,
        EM_VEHICLE_TYPE_TRUCK2 = 4,
        EM_VEHICLE_TYPE_PASSENGERCAR3 = 5,
        EM_VEHICLE_TYPE_TRUCK3 = 6,
        EM_VEHICLE_TYPE_PASSENGERCAR4 = 7,
        EM_VEHICLE_TYPE_TRUCK4 = 8,
        EM_VEHICLE_TYPE_PASSENGERCAR5 = 9,
        EM_VEHICLE_TYPE_TRUCK5 = 10,
    }
}
