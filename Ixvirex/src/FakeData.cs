/*
 * Builds one player record as nested string-keyed dictionaries: user fields with a random level
 * and flag, and a tanks array of three vehicles. Each vehicle holds skin ids plus gun, turret,
 * hull and gun2 dictionaries. The part dictionaries use the key names that BodyData, TurretData
 * and SubWeaponData read in Refresh, so each can be passed to the matching Refresh. The only state
 * shared between calls is the static TryGameModeTeam.
 */
using System;
using System.Collections.Generic;

using dfJSON = JsonFx.Json.JsonReader;
using dfJSONWriter = JsonFx.Json.JsonWriter;
using dfJSONReaderSettings = JsonFx.Json.JsonReaderSettings;
using dfJSONWriterSettings = JsonFx.Json.JsonWriterSettings;

public class FakeData
{
    /* ==================== Public Interface ==================== */
    public static int TryGameModeTeam = 0;

    /* ==================== Static Public Interface ==================== */
    public static Dictionary<string, object> GenerateGamePlayer(string nickname, string account, int team)
    {
        Dictionary<string, object> userInfo = new Dictionary<string, object>();
        userInfo["userid"] = account;
        userInfo["nick"] = nickname;
        // With int arguments UnityEngine.Random.Range excludes the maximum, so lv falls in 1..29
        // and flag in 1..9.
        userInfo["lv"] = UnityEngine.Random.Range(1, 30);
        userInfo["flag"] = UnityEngine.Random.Range(1, 10);
        userInfo["exp"] = 0;
        team = FakeData.TryGameModeTeam;
        userInfo["team"] = team;
        userInfo["pic"] = string.Empty;
        // The array goes into userInfo before its slots are filled; userInfo holds the same array,
        // so the vehicle dictionaries assigned below appear under "tanks".
        Dictionary<string, object>[] vehicleData = new Dictionary<string, object>[3];
        userInfo["tanks"] = vehicleData;
        vehicleData[0] = new Dictionary<string, object>();
        vehicleData[0]["serial_no"] = 46;
        vehicleData[0]["decal"] = @"700001";
        vehicleData[0]["camouflage"] = @"600005";
        vehicleData[0]["paint"] = @"500001";
        vehicleData[0]["designate"] = 1;
        Dictionary<string, object> equipment = null;
        /////////////////////
        //0//////////////////
        //////////////////////
        equipment = new Dictionary<string, object>();
        // Vehicle 0's gun is the only gun here with times, strengthen and an effect entry.
        equipment["id"] = 111001;
        equipment["type"] = 1;
        equipment["star"] = 1;
        equipment["small_power"] = 17;
        equipment["times"] = 3;
        equipment["big_power"] = 21;
        equipment["range"] = 88;
        equipment["small_hit"] = (0.5F);
        // big_hit is boxed as a double for vehicles 0 and 1 but as a float for vehicle 2, so
        // whatever reads it has to accept both.
        equipment["big_hit"] = (1.4D);
        equipment["aim_time"] = (1.1F);
        equipment["strengthen"] = new string[] { @"30", @"100" };
        vehicleData[0]["gun"] = equipment;
        Dictionary<string, object> effect = new Dictionary<string, object>();
        // The effect dictionary is attached after the gun was stored in vehicleData[0]; both hold
        // the same reference, so it still shows up there.
        equipment["effect"] = effect;
        Dictionary<string, object> buff = new Dictionary<string, object>();
        buff["id"] = @"E0002";
        buff["type"] = 2;
        buff["icon"] = @"E0002";
        buff["dynamic"] = @"move02";
        buff["value1"] = 2;
        buff["value2"] = 2;
        buff["rate"] = 10;
        // A buff dictionary under "normal" is the shape SubWeaponData.Refresh turns into its
        // NormalEffect.
        effect["normal"] = buff;

        Dictionary<string, object> turret = null;
        turret = new Dictionary<string, object>();
        turret["id"] = 211001;
        turret["star"] = 1;
        // Turret entries have no view_range key, so TurretData.Refresh leaves ViewRange at 0 for
        // them.
        turret["hp"] = 42;
        turret["armor"] = 20;
        turret["turn"] = 38;
        turret["v_turn"] = 30;
        turret["reload_time"] = (1.5F);
        vehicleData[0]["turret"] = turret;

        Dictionary<string, object> body = null;
        body = new Dictionary<string, object>();
        body["id"] = 311001;
        body["star"] = 1;
        body["hp"] = 92;
        body["armor"] = 32;
        body["turn"] = 30;
        body["speed"] = 40;
        // hide is boxed as an int here, while BodyData keeps it in a float field read through
        // ConvertToFloat.
        body["hide"] = 4;
        body["expose"] = 4;
        vehicleData[0]["hull"] = body;

        Dictionary<string, object> weapon = null;
        weapon = new Dictionary<string, object>();
        weapon["id"] = 411001;
        weapon["star"] = 1;
        weapon["small_power"] = 9;
        weapon["big_power"] = 10;
        // power_range and reload_time are ints here; SubWeaponData reads both into float fields.
        weapon["power_range"] = 18;
        weapon["amount"] = 6;
        weapon["w_type"] = 1;
        weapon["reload_time"] = 5;
        weapon["strengthen"] = new string[] { @"100", @"100" };
        vehicleData[0]["gun2"] = weapon;
        // The effect and buff variables are pointed at new dictionaries; the gun's effect is still
        // held by the gun entry, so it is untouched.
        effect = new Dictionary<string, object>();
        weapon["effect"] = effect;
        buff = new Dictionary<string, object>();
        buff["id"] = @"E0015";
        buff["type"] = 2;
        buff["icon"] = @"E0015";
        buff["dynamic"] = string.Empty;
        buff["value1"] = 100;
        buff["value2"] = 0;
        buff["rate"] = 99;
        // Under "final_buff" this becomes SubWeaponData.FinalEffect, which CurrentEffect returns
        // once Strength reaches MaxStrength.
        effect["final_buff"] = buff;
        /////////////////////
        //1//////////////////
        //////////////////////
        vehicleData[1] = new Dictionary<string, object>();
        vehicleData[1]["serial_no"] = 47;
        vehicleData[1]["decal"] = @"700002";
        vehicleData[1]["camouflage"] = @"600006";
        vehicleData[1]["paint"] = @"500002";
        vehicleData[1]["designate"] = 1;
        equipment = new Dictionary<string, object>();
        equipment["id"] = 121001;
        equipment["type"] = 2;
        equipment["star"] = 1;
        equipment["small_power"] = 37;
        equipment["big_power"] = 15;
        equipment["range"] = 104;
        equipment["small_hit"] = (0.7F);
        equipment["big_hit"] = (2.2D);
        equipment["aim_time"] = (1.3F);
        vehicleData[1]["gun"] = equipment;

        turret = new Dictionary<string, object>();
        turret["id"] = 221001;
        turret["star"] = 1;
        turret["hp"] = 52;
        turret["armor"] = 25;
        turret["turn"] = 35;
        turret["v_turn"] = 28;
        turret["reload_time"] = (2.0F);
        vehicleData[1]["turret"] = turret;

        body = new Dictionary<string, object>();
        body["id"] = 321001;
        body["star"] = 1;
        body["hp"] = 102;
        body["armor"] = 36;
        body["turn"] = 27;
        body["speed"] = 34;
        body["hide"] = 5;
        body["expose"] = 6;
        vehicleData[1]["hull"] = body;

        weapon = new Dictionary<string, object>();
        weapon["id"] = 421003;
        weapon["star"] = 1;
        weapon["small_power"] = 25;
        weapon["big_power"] = 20;
        weapon["power_range"] = 12;
        weapon["amount"] = 10;
        weapon["w_type"] = 3;
        weapon["reload_time"] = 5;
        vehicleData[1]["gun2"] = weapon;
        //////////////////
        //2///////////////
        //////////////////
        vehicleData[2] = new Dictionary<string, object>();
        vehicleData[2]["serial_no"] = 48;
        vehicleData[2]["decal"] = @"700003";
        vehicleData[2]["camouflage"] = @"600007";
        vehicleData[2]["paint"] = @"500003";
        vehicleData[2]["designate"] = 1;

        equipment = new Dictionary<string, object>();
        equipment["id"] = 131001;
        equipment["type"] = 3;
        equipment["star"] = 1;
        equipment["small_power"] = 47;
        equipment["big_power"] = 57;
        equipment["range"] = 110;
        equipment["small_hit"] = (0.8F);
        equipment["big_hit"] = (1.5F);
        equipment["aim_time"] = (1.8F);
        vehicleData[2]["gun"] = equipment;

        turret = new Dictionary<string, object>();
        turret["id"] = 231001;
        turret["star"] = 1;
        turret["hp"] = 77;
        turret["armor"] = 35;
        turret["turn"] = 32;
        turret["v_turn"] = 25;
        turret["reload_time"] = (2.5F);
        vehicleData[2]["turret"] = turret;

        body = new Dictionary<string, object>();
        body["id"] = 331001;
        body["star"] = 1;
        body["hp"] = 127;
        body["armor"] = 42;
        body["turn"] = 24;
        body["speed"] = 27;
        body["hide"] = 6;
        body["expose"] = 10;
        vehicleData[2]["hull"] = body;

        weapon = new Dictionary<string, object>();
        weapon["id"] = 431004;
        weapon["star"] = 1;
        weapon["small_power"] = 30;
        weapon["big_power"] = 38;
        weapon["power_range"] = 12;
        weapon["amount"] = 15;
        weapon["w_type"] = 4;
        weapon["reload_time"] = 5;
        vehicleData[2]["gun2"] = weapon;
        // Each call builds fresh dictionaries, so callers can change the result without affecting
        // later calls.
        return userInfo;
    }
}
