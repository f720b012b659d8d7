/*
 * Holds a fixed set of hand-entered driving routes as chains of flat waypoints and lets callers
 * look them up. The constructor builds four waypoint arrays. It wraps each one in a RouteDef with
 * a display name, a latitude/longitude pair and the array, then stores it in the routes Hashtable
 * under a RouteEnum key. A separate five-point route lives in a field and is handed out as-is by
 * getoffline. Lookups use either the enum key, with a direct hashtable index, or the display name,
 * with a scan of the stored values; getAllRouteNames copies the names into an array for listing.
 * Nothing is loaded from outside, so every coordinate lives in this source.
 */
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// This is a plain class with no base type, so it is created with new rather than attached to a
/// GameObject. Both public fields are filled by the time new returns. The offline array comes from
/// its field initializer, which runs before the constructor body. The routes table is filled by the
/// constructor body itself. Both fields are public, so other code can replace or change them after
/// construction, and the getters below read whatever is there at call time.
/// </summary>
public class StaticRoutes
{
	// right now we are doing 4 routes manually

	// this is now a hashtable of routes - indexed by the route enum type

	public Hashtable routes;
	/// route 1 - Holon to Rishon LeZiyon






	// the default straigh line route as the GPS can't get started without a location
	public NavLoc[] offilneRoute =
	{
		// top of the hill at Holon
		new NavLoc(new Vector3(1200,0,720), true, new int[]{1}),

		// oposite highschool
		new NavLoc(1, new Vector3(1355,0,1070), true, new int[]{2}),

		// high way base - before going up to the highway
		new NavLoc(2, new Vector3(1852,0,865), true, new int[]{3}),

		// the highway
		new NavLoc(3, new Vector3(2077,0,1380), true, new int[]{4}),

		new NavLoc(4, new Vector3(1566,0,1535), true, new int[]{1})
	};

	/// <summary>
	/// Builds the four routes in order and registers each one right after its array is declared.
	/// Every waypoint array follows one layout. The first entry is built without an id. The entry
	/// with id k carries k as its first argument, and its int array holds k+1, the id of the entry
	/// after it. So route1 chains 1→2→…→115. The closing entry breaks the chain with new int[1], a
	/// one-element array holding 0, instead of a next id. Every point has y = 0, so only x and z
	/// vary.
	/// </summary>
	public StaticRoutes()
    {
		// Must be created before any routes.Add below, or those calls would hit a null field. As a
		// non-generic Hashtable it stores keys and values as object, which is why the getters cast
		// back to RouteDef. Its enumeration order is not the order of the Add calls. That matters
		// for getRouteByName and getAllRouteNames, which walk the values.
		routes = new Hashtable();

		// Has 116 waypoints: the unnumbered start plus ids 1 to 115. The spacing between
		// neighbours is very uneven. Id 97 at (1999,7609) to id 98 at (1997,7610) is about 2
		// units. Id 39 at (4370,2206) to id 40 at (4739,3250) is sqrt(369² + 1044²) ≈ 1107 units.
		// The start, (1734,1511), lies within about twenty units of the starts of the other three
		// routes, which all sit near (1730,1500).
		NavLoc [] route1 =
		{
			new NavLoc(new Vector3(1734,0,1511), true, new int[]{1}),
			new NavLoc(1, new Vector3(1878,0,1459), true, new int[]{2}),
			new NavLoc(2, new Vector3(2297,0,1311), true, new int[]{3}),
			new NavLoc(3, new Vector3(2368,0,1285), true, new int[]{4}),
			new NavLoc(4, new Vector3(2390,0,1274), true, new int[]{5}),
			new NavLoc(5, new Vector3(2402,0,1298), true, new int[]{6}),
			new NavLoc(6, new Vector3(2427,0,1344), true, new int[]{7}),
			new NavLoc(7, new Vector3(2573,0,1630), true, new int[]{8}),
			new NavLoc(8, new Vector3(2601,0,1683), true, new int[]{9}),
			new NavLoc(9, new Vector3(2610,0,1700), true, new int[]{10}),
			new NavLoc(10, new Vector3(3035,0,1575), true, new int[]{11}),
			new NavLoc(11, new Vector3(3222,0,1540), true, new int[]{12}),
			new NavLoc(12, new Vector3(3419,0,1527), true, new int[]{13}),
			new NavLoc(13, new Vector3(3564,0,1542), true, new int[]{14}),
			new NavLoc(14, new Vector3(3650,0,1553), true, new int[]{15}),
			new NavLoc(15, new Vector3(3736,0,1564), true, new int[]{16}),
			new NavLoc(16, new Vector3(3768,0,1568), true, new int[]{17}),
			new NavLoc(17, new Vector3(3818,0,1566), true, new int[]{18}),
			new NavLoc(18, new Vector3(3899,0,1553), true, new int[]{19}),
			new NavLoc(19, new Vector3(3958,0,1531), true, new int[]{20}),
			new NavLoc(20, new Vector3(4001,0,1516), true, new int[]{21}),
			new NavLoc(21, new Vector3(4212,0,1443), true, new int[]{22}),
			new NavLoc(22, new Vector3(4361,0,1393), true, new int[]{23}),
			new NavLoc(23, new Vector3(4385,0,1384), true, new int[]{24}),
			new NavLoc(24, new Vector3(4404,0,1430), true, new int[]{25}),
			new NavLoc(25, new Vector3(4448,0,1529), true, new int[]{26}),
			new NavLoc(26, new Vector3(4455,0,1557), true, new int[]{27}),
			new NavLoc(27, new Vector3(4461,0,1586), true, new int[]{28}),
			new NavLoc(28, new Vector3(4458,0,1612), true, new int[]{29}),
			new NavLoc(29, new Vector3(4452,0,1639), true, new int[]{30}),
			new NavLoc(30, new Vector3(4441,0,1669), true, new int[]{31}),
			new NavLoc(31, new Vector3(4424,0,1707), true, new int[]{32}),
			new NavLoc(32, new Vector3(4385,0,1791), true, new int[]{33}),
			new NavLoc(33, new Vector3(4347,0,1869), true, new int[]{34}),
			new NavLoc(34, new Vector3(4338,0,1896), true, new int[]{35}),
			new NavLoc(35, new Vector3(4329,0,1920), true, new int[]{36}),
			new NavLoc(36, new Vector3(4320,0,1955), true, new int[]{37}),
			new NavLoc(37, new Vector3(4317,0,1990), true, new int[]{38}),
			new NavLoc(38, new Vector3(4323,0,2034), true, new int[]{39}),
			new NavLoc(39, new Vector3(4370,0,2206), true, new int[]{40}),
			new NavLoc(40, new Vector3(4739,0,3250), true, new int[]{41}),
			new NavLoc(41, new Vector3(4952,0,3852), true, new int[]{42}),
			new NavLoc(42, new Vector3(5189,0,4522), true, new int[]{43}),
			new NavLoc(43, new Vector3(5450,0,5272), true, new int[]{44}),
			new NavLoc(44, new Vector3(5598,0,5623), true, new int[]{45}),
			new NavLoc(45, new Vector3(5697,0,5736), true, new int[] {46}),
			new NavLoc(46, new Vector3(5753,0,5799), true, new int[]{47}),
			new NavLoc(47, new Vector3(5796,0,5841), true, new int[]{48}),
			new NavLoc(48, new Vector3(5844,0,5878), true, new int[]{49}),
			new NavLoc(49, new Vector3(5958,0,5940), true, new int[]{50}),
			new NavLoc(50, new Vector3(6001,0,5957), true, new int[]{51}),
			new NavLoc(51, new Vector3(6066,0,5973), true, new int[]{52}),
			new NavLoc(52, new Vector3(6135,0,5986), true, new int[]{53}),
			new NavLoc(53, new Vector3(6183,0,5988), true, new int[]{54}),
			new NavLoc(54, new Vector3(6242,0,5993), true, new int[]{55}),
			new NavLoc(55, new Vector3(6314,0,5995), true, new int[]{56}),
			new NavLoc(56, new Vector3(6419,0,5986), true, new int[]{57}),
			new NavLoc(57, new Vector3(6482,0,5984), true, new int[]{58}),
			new NavLoc(58, new Vector3(6523,0,5988), true, new int[]{59}),
			new NavLoc(59, new Vector3(6566,0,6001), true, new int[]{60}),
			new NavLoc(60, new Vector3(6609,0,6023), true, new int[]{61}),
			new NavLoc(61, new Vector3(6633,0,6043), true, new int[]{62}),
			new NavLoc(62, new Vector3(6665,0,6085), true, new int[]{63}),
			new NavLoc(63, new Vector3(6681,0,6122), true, new int[]{64}),
			new NavLoc(64, new Vector3(6690,0,6157), true, new int[]{65}),
			new NavLoc(65, new Vector3(6695,0,6184), true, new int[]{66}),
			new NavLoc(66, new Vector3(6689,0,6212), true, new int[]{67}),
			new NavLoc(67, new Vector3(6680,0,6235), true, new int[]{68}),
			new NavLoc(68, new Vector3(6661,0,6267), true, new int[]{69}),
			new NavLoc(69, new Vector3(6612,0,6314), true, new int[]{70}),
			new NavLoc(70, new Vector3(6566,0,6351), true, new int[]{71}),
			new NavLoc(71, new Vector3(6501,0,6408), true, new int[]{72}),
			new NavLoc(72, new Vector3(6227,0,6700), true, new int[]{73}),
			new NavLoc(73, new Vector3(6045,0,6929), true, new int[]{74}),
			new NavLoc(74, new Vector3(5925,0,7092), true, new int[]{75}),
			new NavLoc(75, new Vector3(5912,0,7103), true, new int[]{76}),
			new NavLoc(76, new Vector3(5835,0,7198), true, new int[]{77}),
			new NavLoc(77, new Vector3(5716,0,7336), true, new int[]{78}),
			new NavLoc(78, new Vector3(5381,0,7762), true, new int[]{79}),
			new NavLoc(79, new Vector3(5352,0,7743), true, new int[]{80}),
			new NavLoc(80, new Vector3(5172,0,7655), true, new int[]{81}),
			new NavLoc(81, new Vector3(4931,0,7573), true, new int[]{82}),
			new NavLoc(82, new Vector3(4788,0,7538), true, new int[]{83}),
			new NavLoc(83, new Vector3(4659,0,7527), true, new int[]{84}),
			new NavLoc(84, new Vector3(4512,0,7514), true, new int[]{85}),
			new NavLoc(85, new Vector3(4239,0,7516), true, new int[]{86}),
			new NavLoc(86, new Vector3(4226,0,7516), true, new int[]{87}),
			new NavLoc(87, new Vector3(4209,0,7518), true, new int[]{88}),
			new NavLoc(88, new Vector3(3968,0,7529), true, new int[]{89}),
			new NavLoc(89, new Vector3(3618,0,7562), true, new int[]{90}),
			new NavLoc(90, new Vector3(3000,0,7599), true, new int[]{91}),
			new NavLoc(91, new Vector3(2832,0,7602), true, new int[]{92}),
			new NavLoc(92, new Vector3(2767,0,7615), true, new int[]{93}),
			new NavLoc(93, new Vector3(2608,0,7619), true, new int[]{94}),
			new NavLoc(94, new Vector3(2588,0,7619), true, new int[]{95}),
			new NavLoc(95, new Vector3(2511,0,7619), true, new int[]{96}),
			new NavLoc(96, new Vector3(2016,0,7599), true, new int[]{97}),
			new NavLoc(97, new Vector3(1999,0,7609), true, new int[]{98}),
			new NavLoc(98, new Vector3(1997,0,7610), true, new int[]{99}),
			new NavLoc(99, new Vector3(1991,0,7622), true, new int[]{100}),
			new NavLoc(100, new Vector3(1997,0,7775), true, new int[]{101}),
			new NavLoc(101, new Vector3(1999,0,7791), true, new int[]{102}),
			new NavLoc(102, new Vector3(2006,0,7796), true, new int[]{103}),
			new NavLoc(103, new Vector3(2010,0,7800), true, new int[]{104}),
			new NavLoc(104, new Vector3(2012,0,7806), true, new int[]{105}),
			new NavLoc(105, new Vector3(2010,0,7815), true, new int[]{106}),
			new NavLoc(106, new Vector3(2008,0,7822), true, new int[]{107}),
			new NavLoc(107, new Vector3(2003,0,7826), true, new int[]{108}),
			new NavLoc(108, new Vector3(1997,0,7828), true, new int[]{109}),
			new NavLoc(109, new Vector3(1989,0,7828), true, new int[]{110}),
			new NavLoc(110, new Vector3(1982,0,7826), true, new int[]{111}),
			new NavLoc(111, new Vector3(1977,0,7822), true, new int[]{112}),
			new NavLoc(112, new Vector3(1973,0,7817), true, new int[]{113}),
			new NavLoc(113, new Vector3(1973,0,7806), true, new int[]{114}),
			new NavLoc(114, new Vector3(1909,0,7848), true, new int[]{115}),
			new NavLoc(115, new Vector3(1732,0,8057), true, new int[1])
		};
	
	// The same enum value is the hashtable key and the Type field, so the key and RouteDef.Type
	// agree. Hashtable.Add throws ArgumentException if the key is already present, so each new
	// route needs its own RouteEnum value. Name is the string that getRouteByName matches and
	// getAllRouteNames returns. Lat and Lon are stored but not read anywhere in this class.
	routes.Add(RouteEnum.Holon,
			new RouteDef(){Type=RouteEnum.Holon,Name="Holon To Rishon", Lat=31.977339, Lon=34.779750, route=route1});


			//Holon to Moskaet Holon
			NavLoc [] route2 =
			{
				new NavLoc(new Vector3(1726,0,1499), true, new int[]{1}),
				new NavLoc(1, new Vector3(1727,0,1533), true, new int[]{2}),
				new NavLoc(2, new Vector3(1726,0,1559), true, new int[]{3}),
				new NavLoc(3, new Vector3(1720,0,1570), true, new int[]{4}),
				new NavLoc(4, new Vector3(1696,0,1607), true, new int[]{5}),
				new NavLoc(5, new Vector3(1332,0,1678), true, new int[]{6}),
				new NavLoc(6, new Vector3(1301,0,1649), true, new int[]{7}),
				new NavLoc(7, new Vector3(1293,0,1632), true, new int[]{8}),
				new NavLoc(8, new Vector3(1273,0,1374), true, new int[]{9}),
				new NavLoc(9, new Vector3(1263,0,1273), true, new int[]{10}),
				new NavLoc(10, new Vector3(1263,0,1264), true, new int[]{11}),
				new NavLoc(11, new Vector3(1258,0,1213), true, new int[]{12}),
				new NavLoc(12, new Vector3(1248,0,1110), true, new int[]{13}),
				new NavLoc(13, new Vector3(1232,0,961), true, new int[]{14}),
				new NavLoc(14, new Vector3(1226,0,961), true, new int[]{15}),
				new NavLoc(15, new Vector3(1211,0,957), true, new int[]{16}),
				new NavLoc(16, new Vector3(1208,0,946), true, new int[]{17}),
				new NavLoc(17, new Vector3(1211,0,928), true, new int[]{18}),
				new NavLoc(18, new Vector3(1224,0,923), true, new int[]{19}),
				new NavLoc(19, new Vector3(1224,0,910), true, new int[]{20}),
				new NavLoc(20, new Vector3(1198,0,635), true, new int[]{21}),
				new NavLoc(21, new Vector3(1193,0,576), true, new int[]{22}),
				new NavLoc(22, new Vector3(1174,0,420), true, new int[]{23}),
				new NavLoc(23, new Vector3(1172,0,400), true, new int[]{24}),
				new NavLoc(24, new Vector3(1151,0,239), true, new int[]{25}),
				new NavLoc(25, new Vector3(1133,0,139), true, new int[]{26}),
				new NavLoc(26, new Vector3(1112,0,-40), true, new int[]{27}),
				new NavLoc(27, new Vector3(1097,0,-167), true, new int[]{28}),
				new NavLoc(28, new Vector3(1085,0,-312), true, new int[]{29}),
				new NavLoc(29, new Vector3(1053,0,-603), true, new int[]{30}),
				new NavLoc(30, new Vector3(1031,0,-744), true, new int[]{31}),
				new NavLoc(31, new Vector3(1031,0,-752), true, new int[]{32}),
				new NavLoc(32, new Vector3(1031,0,-801), true, new int[]{33}),
				new NavLoc(33, new Vector3(1028,0,-825), true, new int[]{34}),
				new NavLoc(34, new Vector3(1010,0,-882), true, new int[]{35}),
				new NavLoc(35, new Vector3(1002,0,-954), true, new int[]{36}),
				new NavLoc(36, new Vector3(999,0,-1024), true, new int[]{37}),
				new NavLoc(37, new Vector3(993,0,-1073), true, new int[]{38}),
				new NavLoc(38, new Vector3(986,0,-1176), true, new int[]{39}),
				new NavLoc(39, new Vector3(987,0,-1218), true, new int[]{40}),
				new NavLoc(40, new Vector3(980,0,-1273), true, new int[]{41}),
				new NavLoc(41, new Vector3(952,0,-1497), true, new int[]{42}),
				new NavLoc(42, new Vector3(947,0,-1526), true, new int[]{43}),
				new NavLoc(43, new Vector3(915,0,-1644), true, new int[]{44}),
				new NavLoc(44, new Vector3(905,0,-1690), true, new int[]{45}),
				new NavLoc(45, new Vector3(900,0,-1731), true, new int[]{46}),
				new NavLoc(46, new Vector3(881,0,-1860), true, new int[]{47}),
				new NavLoc(47, new Vector3(840,0,-2095), true, new int[]{48}),
				new NavLoc(48, new Vector3(801,0,-2329), true, new int[]{49}),
				new NavLoc(49, new Vector3(745,0,-2682), true, new int[]{50}),
				new NavLoc(50, new Vector3(740,0,-2707), true, new int[]{51}),
				new NavLoc(51, new Vector3(738,0,-2718), true, new int[]{52}),
				new NavLoc(52, new Vector3(680,0,-3084), true, new int[]{53}),
				new NavLoc(53, new Vector3(676,0,-3115), true, new int[]{54}),
				new NavLoc(54, new Vector3(671,0,-3153), true, new int[]{55}),
				new NavLoc(55, new Vector3(650,0,-3476), true, new int[]{56}),
				new NavLoc(56, new Vector3(644,0,-3549), true, new int[]{57}),
				new NavLoc(57, new Vector3(643,0,-3564), true, new int[]{58}),
				new NavLoc(58, new Vector3(641,0,-3595), true, new int[]{59}),
				new NavLoc(59, new Vector3(680,0,-3592), true, new int[]{60}),
				new NavLoc(60, new Vector3(766,0,-3588), true, new int[]{61}),
				new NavLoc(61, new Vector3(1068,0,-3557), true, new int[]{62}),
				new NavLoc(62, new Vector3(1433,0,-3531), true, new int[]{63}),
				new NavLoc(63, new Vector3(1457,0,-3529), true, new int[]{64}),
				new NavLoc(64, new Vector3(1459,0,-3496), true, new int[]{65}),
				new NavLoc(65, new Vector3(1444,0,-3496), true, new int[1])
			};

			// Route2 has 66 waypoints, ids up to 65, and its z values run down to -3595.
			// Coordinates are not limited to positive numbers. Its Name is just "Holon".
			// getRouteByName("Holon") therefore returns this route and not route1, because "Holon
			// To Rishon" is a different whole string and == compares the full text.
			routes.Add(RouteEnum.HolonR2,
				new RouteDef(){Type=RouteEnum.HolonR2,Name="Holon", Lat=32.0276522, Lon=34.779303, route=route2});




		// Tel Aviv to Beersheba




		NavLoc [] route3 =
			{
			new NavLoc(new Vector3(1734,0,1505), true, new int[]{1}),
			new NavLoc(1, new Vector3(1768,0,1479), true, new int[]{2}),
			new NavLoc(2, new Vector3(1857,0,1411), true, new int[]{3}),
			new NavLoc(3, new Vector3(1987,0,1335), true, new int[]{4}),
			new NavLoc(4, new Vector3(1997,0,1309), true, new int[]{5}),
			new NavLoc(5, new Vector3(1987,0,1270), true, new int[]{6}),
			new NavLoc(6, new Vector3(1982,0,1259), true, new int[]{7}),
			new NavLoc(7, new Vector3(1650,0,1305), true, new int[]{8}),
			new NavLoc(8, new Vector3(1525,0,1323), true, new int[]{9}),
			new NavLoc(9, new Vector3(1389,0,1338), true, new int[]{10}),
			new NavLoc(10, new Vector3(1167,0,1360), true, new int[]{11}),
			new NavLoc(11, new Vector3(1163,0,1349), true, new int[]{12}),
			new NavLoc(12, new Vector3(1158,0,1327), true, new int[]{13}),
			new NavLoc(13, new Vector3(1287,0,1307), true, new int[]{14}),
			new NavLoc(14, new Vector3(1384,0,1296), true, new int[]{15}),
			new NavLoc(15, new Vector3(1516,0,1278), true, new int[]{16}),
			new NavLoc(16, new Vector3(1573,0,1271), true, new int[]{17}),
			new NavLoc(17, new Vector3(1605,0,1267), true, new int[]{18}),
			new NavLoc(18, new Vector3(1754,0,1252), true, new int[]{19}),
			new NavLoc(19, new Vector3(2088,0,1202), true, new int[]{20}),
			new NavLoc(20, new Vector3(2373,0,1156), true, new int[]{21}),
			new NavLoc(21, new Vector3(2371,0,1021), true, new int[]{22}),
			new NavLoc(22, new Vector3(2370,0,1001), true, new int[]{23}),
			new NavLoc(23, new Vector3(2392,0,997), true, new int[]{24}),
			new NavLoc(24, new Vector3(2405,0,997), true, new int[]{25}),
			new NavLoc(25, new Vector3(2532,0,994), true, new int[]{26}),
			new NavLoc(26, new Vector3(2677,0,997), true, new int[]{27}),
			new NavLoc(27, new Vector3(2798,0,997), true, new int[]{28}),
			new NavLoc(28, new Vector3(3061,0,997), true, new int[]{29}),
			new NavLoc(29, new Vector3(3173,0,997), true, new int[]{30}),
			new NavLoc(30, new Vector3(3184,0,997), true, new int[]{31}),
			new NavLoc(31, new Vector3(3337,0,999), true, new int[]{32}),
			new NavLoc(32, new Vector3(3475,0,1005), true, new int[]{33}),
			new NavLoc(33, new Vector3(3801,0,1016), true, new int[]{34}),
			new NavLoc(34, new Vector3(3831,0,1019), true, new int[]{35}),
			new NavLoc(35, new Vector3(4053,0,1039), true, new int[]{36}),
			new NavLoc(36, new Vector3(4482,0,1050), true, new int[]{37}),
			new NavLoc(37, new Vector3(4591,0,1058), true, new int[]{38}),
			new NavLoc(38, new Vector3(4665,0,1057), true, new int[]{39}),
			new NavLoc(39, new Vector3(4705,0,1058), true, new int[]{40}),
			new NavLoc(40, new Vector3(4752,0,1058), true, new int[]{41}),
			new NavLoc(41, new Vector3(4920,0,1062), true, new int[]{42}),
			new NavLoc(42, new Vector3(4995,0,1052), true, new int[]{43}),
			new NavLoc(43, new Vector3(5035,0,1047), true, new int[]{44}),
			new NavLoc(44, new Vector3(5158,0,1005), true, new int[]{45}),
			new NavLoc(45, new Vector3(5194,0,962), true, new int[]{46}),
			new NavLoc(46, new Vector3(5205,0,944), true, new int[]{47}),
			new NavLoc(47, new Vector3(5212,0,926), true, new int[]{48}),
			new NavLoc(48, new Vector3(5212,0,905), true, new int[]{49}),
			new NavLoc(49, new Vector3(5203,0,852), true, new int[]{50}),
			new NavLoc(50, new Vector3(5197,0,810), true, new int[]{51}),
			new NavLoc(51, new Vector3(5197,0,761), true, new int[]{52}),
			new NavLoc(52, new Vector3(5203,0,715), true, new int[]{53}),
			new NavLoc(53, new Vector3(5218,0,667), true, new int[]{54}),
			new NavLoc(54, new Vector3(5233,0,623), true, new int[]{55}),
			new NavLoc(55, new Vector3(5248,0,590), true, new int[]{56}),
			new NavLoc(56, new Vector3(5281,0,590), true, new int[]{57}),
			new NavLoc(57, new Vector3(5300,0,583), true, new int[]{58}),
			new NavLoc(58, new Vector3(5320,0,574), true, new int[]{59}),
			new NavLoc(59, new Vector3(5347,0,563), true, new int[]{60}),
			new NavLoc(60, new Vector3(5362,0,555), true, new int[]{61}),
			new NavLoc(61, new Vector3(5395,0,533), true, new int[]{62}),
			new NavLoc(62, new Vector3(5419,0,504), true, new int[]{63}),
			new NavLoc(63, new Vector3(5427,0,484), true, new int[]{64}),
			new NavLoc(64, new Vector3(5431,0,453), true, new int[]{65}),
			new NavLoc(65, new Vector3(5436,0,409), true, new int[]{66}),
			new NavLoc(66, new Vector3(5434,0,361), true, new int[]{67}),
			new NavLoc(67, new Vector3(5419,0,289), true, new int[]{68}),
			new NavLoc(68, new Vector3(5354,0,51), true, new int[]{69}),
			new NavLoc(69, new Vector3(5289,0,-125), true, new int[]{70}),
			new NavLoc(70, new Vector3(5259,0,-207), true, new int[]{71}),
			new NavLoc(71, new Vector3(5241,0,-262), true, new int[]{72}),
			new NavLoc(72, new Vector3(5211,0,-348), true, new int[]{73}),
			new NavLoc(73, new Vector3(5175,0,-530), true, new int[]{74}),
			new NavLoc(74, new Vector3(5155,0,-713), true, new int[]{75}),
			new NavLoc(75, new Vector3(5149,0,-900), true, new int[]{76}),
			new NavLoc(76, new Vector3(5149,0,-933), true, new int[]{77}),
			new NavLoc(77, new Vector3(5136,0,-1003), true, new int[]{78}),
			new NavLoc(78, new Vector3(5121,0,-1049), true, new int[]{79}),
			new NavLoc(79, new Vector3(5082,0,-1177), true, new int[]{80}),
			new NavLoc(80, new Vector3(5059,0,-1252), true, new int[]{81}),
			new NavLoc(81, new Vector3(5032,0,-1329), true, new int[]{82}),
			new NavLoc(82, new Vector3(4995,0,-1413), true, new int[]{83}),
			new NavLoc(83, new Vector3(4933,0,-1516), true, new int[]{84}),
			new NavLoc(84, new Vector3(4849,0,-1606), true, new int[]{85}),
			new NavLoc(85, new Vector3(4806,0,-1664), true, new int[]{86}),
			new NavLoc(86, new Vector3(4627,0,-1881), true, new int[]{87}),
			new NavLoc(87, new Vector3(4497,0,-2044), true, new int[]{88}),
			new NavLoc(88, new Vector3(4414,0,-2207), true, new int[]{89}),
			new NavLoc(89, new Vector3(4399,0,-2235), true, new int[]{90}),
			new NavLoc(90, new Vector3(4365,0,-2310), true, new int[]{91}),
			new NavLoc(91, new Vector3(4305,0,-2484), true, new int[]{92}),
			new NavLoc(92, new Vector3(4281,0,-2618), true, new int[]{93}),
			new NavLoc(93, new Vector3(4260,0,-2838), true, new int[]{94}),
			new NavLoc(94, new Vector3(4232,0,-3148), true, new int[]{95}),
			new NavLoc(95, new Vector3(4210,0,-3542), true, new int[]{96}),
			new NavLoc(96, new Vector3(4180,0,-3775), true, new int[]{97}),
			new NavLoc(97, new Vector3(4114,0,-4033), true, new int[]{98}),
			new NavLoc(98, new Vector3(4027,0,-4242), true, new int[]{99}),
			new NavLoc(99, new Vector3(3906,0,-4448), true, new int[]{100}),
			new NavLoc(100, new Vector3(3744,0,-4639), true, new int[]{101}),
			new NavLoc(101, new Vector3(3650,0,-4732), true, new int[]{102}),
			new NavLoc(102, new Vector3(3611,0,-4769), true, new int[]{103}),
			new NavLoc(103, new Vector3(3523,0,-4855), true, new int[]{104}),
			new NavLoc(104, new Vector3(3346,0,-5022), true, new int[]{105}),
			new NavLoc(105, new Vector3(3222,0,-5187), true, new int[]{106}),
			new NavLoc(106, new Vector3(3186,0,-5243), true, new int[]{107}),
			new NavLoc(107, new Vector3(3136,0,-5332), true, new int[]{108}),
			new NavLoc(108, new Vector3(3052,0,-5535), true, new int[]{109}),
			new NavLoc(109, new Vector3(2996,0,-5735), true, new int[]{110}),
			new NavLoc(110, new Vector3(2955,0,-5896), true, new int[]{111}),
			new NavLoc(111, new Vector3(2935,0,-5973), true, new int[]{112}),
			new NavLoc(112, new Vector3(2836,0,-6347), true, new int[]{113}),
			new NavLoc(113, new Vector3(2793,0,-6511), true, new int[]{114}),
			new NavLoc(114, new Vector3(2692,0,-6855), true, new int[]{115}),
			new NavLoc(115, new Vector3(2675,0,-6951), true, new int[]{116}),
			new NavLoc(116, new Vector3(2666,0,-6996), true, new int[]{117}),
			new NavLoc(117, new Vector3(2656,0,-7050), true, new int[]{118}),
			new NavLoc(118, new Vector3(2649,0,-7145), true, new int[]{119}),
			new NavLoc(119, new Vector3(2620,0,-7345), true, new int[]{120}),
			new NavLoc(120, new Vector3(2602,0,-7506), true, new int[]{121}),
			new NavLoc(121, new Vector3(2590,0,-7728), true, new int[]{122}),
			new NavLoc(122, new Vector3(2560,0,-7855), true, new int[]{123}),
			new NavLoc(123, new Vector3(2539,0,-7869), true, new int[]{124}),
			new NavLoc(124, new Vector3(2521,0,-7855), true, new int[]{125}),
			new NavLoc(125, new Vector3(2506,0,-7824), true, new int[]{126}),
			new NavLoc(126, new Vector3(2482,0,-7746), true, new int[]{127}),
			new NavLoc(127, new Vector3(2452,0,-7598), true, new int[]{128}),
			new NavLoc(128, new Vector3(2446,0,-7530), true, new int[]{129}),
			new NavLoc(129, new Vector3(2455,0,-7340), true, new int[]{130}),
			new NavLoc(130, new Vector3(2482,0,-7077), true, new int[]{131}),
			new NavLoc(131, new Vector3(2487,0,-7044), true, new int[]{132}),
			new NavLoc(132, new Vector3(2429,0,-7020), true, new int[]{133}),
			new NavLoc(133, new Vector3(2375,0,-6989), true, new int[]{134}),
			new NavLoc(134, new Vector3(2260,0,-6932), true, new int[]{135}),
			new NavLoc(135, new Vector3(2302,0,-6797), true, new int[]{136}),
			new NavLoc(136, new Vector3(2420,0,-6865), true, new int[]{137}),
			new NavLoc(137, new Vector3(2541,0,-6921), true, new int[]{138}),
			new NavLoc(138, new Vector3(2711,0,-7004), true, new int[]{139}),
			new NavLoc(139, new Vector3(2866,0,-7081), true, new int[]{140}),
			new NavLoc(140, new Vector3(2882,0,-7085), true, new int[]{141}),
			new NavLoc(141, new Vector3(2895,0,-7085), true, new int[]{142}),
			new NavLoc(142, new Vector3(3045,0,-7070), true, new int[]{143}),
			new NavLoc(143, new Vector3(3091,0,-7059), true, new int[]{144}),
			new NavLoc(144, new Vector3(3141,0,-7057), true, new int[]{145}),
			new NavLoc(145, new Vector3(3220,0,-7062), true, new int[]{146}),
			new NavLoc(146, new Vector3(3375,0,-7070), true, new int[]{147}),
			new NavLoc(147, new Vector3(3454,0,-7074), true, new int[]{148}),
			new NavLoc(148, new Vector3(3628,0,-7081), true, new int[]{149}),
			new NavLoc(149, new Vector3(3600,0,-7198), true, new int[]{150}),
			new NavLoc(150, new Vector3(3580,0,-7277), true, new int[]{151}),
			new NavLoc(151, new Vector3(3520,0,-7261), true, new int[1])
			};

			// Route3 has 152 waypoints, ids up to 151. It does not move steadily in one direction.
			// Around ids 119 to 131 it runs south to z = -7869 at id 123, then heads back north to
			// -7044 at id 131. It then swings east again near z ≈ -7000. A point in that area can
			// be close to two separate stretches of the same route. It is registered under
			// TelAvivR1 with the display name "Tel Aviv".
			routes.Add(RouteEnum.TelAvivR1,
				new RouteDef(){Type=RouteEnum.TelAvivR1,Name="Tel Aviv", Lat=32.0931347, Lon=34.7793897, route=route3});






		// Full Rockah Road

		NavLoc[] route4 =
		{


			//START
			new NavLoc(new Vector3(1735,0,1493), true, new int[]{1}),
			new NavLoc(1, new Vector3(1745,0,1502), true, new int[]{2}),
			new NavLoc(2, new Vector3(1948,0,1685), true, new int[]{3}),
			new NavLoc(3, new Vector3(2099,0,1801), true, new int[]{4}),
			new NavLoc(4, new Vector3(2183,0,1876), true, new int[]{5}),
			new NavLoc(5, new Vector3(2328,0,2067), true, new int[]{6}),
			new NavLoc(6, new Vector3(2334,0,2078), true, new int[]{7}),
			new NavLoc(7, new Vector3(2311,0,2118), true, new int[]{8}),
			new NavLoc(8, new Vector3(2301,0,2125), true, new int[]{9}),
			new NavLoc(9, new Vector3(2274,0,2149), true, new int[]{10}),
			new NavLoc(10, new Vector3(2271,0,2166), true, new int[]{11}),
			new NavLoc(11, new Vector3(2272,0,2179), true, new int[]{12}),
			new NavLoc(12, new Vector3(2289,0,2195), true, new int[]{13}),
			new NavLoc(13, new Vector3(2351,0,2214), true, new int[]{14}),
			new NavLoc(14, new Vector3(2384,0,2232), true, new int[]{15}),
			new NavLoc(15, new Vector3(2418,0,2267), true, new int[]{16}),
			new NavLoc(16, new Vector3(2638,0,2437), true, new int[]{17}),
			new NavLoc(17, new Vector3(2649,0,2452), true, new int[]{18}),
			new NavLoc(18, new Vector3(2658,0,2475), true, new int[]{19}),
			new NavLoc(19, new Vector3(2662,0,2510), true, new int[]{20}),
			new NavLoc(20, new Vector3(2668,0,2521), true, new int[]{21}),
			new NavLoc(21, new Vector3(2692,0,2553), true, new int[]{22}),
			new NavLoc(22, new Vector3(2658,0,2681), true, new int[]{23}),
			new NavLoc(23, new Vector3(2631,0,2787), true, new int[]{24}),
			new NavLoc(24, new Vector3(2616,0,2840), true, new int[]{25}),
			new NavLoc(25, new Vector3(2616,0,2840), true, new int[]{26}),
			new NavLoc(26, new Vector3(2604,0,2886), true, new int[]{27}),
			new NavLoc(27, new Vector3(2589,0,2943), true, new int[]{28}),
			new NavLoc(28, new Vector3(2586,0,2985), true, new int[]{29}),
			new NavLoc(29, new Vector3(2584,0,2998), true, new int[]{30}),
			new NavLoc(30, new Vector3(2599,0,3066), true, new int[]{31}),
			new NavLoc(31, new Vector3(2636,0,3130), true, new int[]{32}),
			new NavLoc(32, new Vector3(2649,0,3144), true, new int[]{33}),
			new NavLoc(33, new Vector3(2688,0,3181), true, new int[]{34}),
			new NavLoc(34, new Vector3(2774,0,3218), true, new int[]{35}),
			new NavLoc(35, new Vector3(2796,0,3220), true, new int[]{36}),
			new NavLoc(36, new Vector3(2837,0,3225), true, new int[]{37}),
			new NavLoc(37, new Vector3(2904,0,3223), true, new int[]{38}),
			new NavLoc(38, new Vector3(2928,0,3216), true, new int[]{39}),
			new NavLoc(39, new Vector3(2928,0,3216), true, new int[]{40}),
			new NavLoc(40, new Vector3(2979,0,3202), true, new int[]{41}),
			new NavLoc(41, new Vector3(3040,0,3161), true, new int[]{42}),
			new NavLoc(42, new Vector3(3057,0,3130), true, new int[]{43}),
			new NavLoc(43, new Vector3(3094,0,3009), true, new int[]{44}),
			new NavLoc(44, new Vector3(3106,0,2965), true, new int[]{45}),
			new NavLoc(45, new Vector3(3106,0,2965), true, new int[]{46}),
			new NavLoc(46, new Vector3(3139,0,2800), true, new int[]{47}),
			new NavLoc(47, new Vector3(3135,0,2741), true, new int[]{48}),
			new NavLoc(48, new Vector3(3120,0,2701), true, new int[]{49}),
			new NavLoc(49, new Vector3(3102,0,2659), true, new int[]{50}),
			new NavLoc(50, new Vector3(3089,0,2648), true, new int[]{51}),
			new NavLoc(51, new Vector3(3098,0,2644), true, new int[]{52}),
			new NavLoc(52, new Vector3(3130,0,2615), true, new int[]{53}),
			new NavLoc(53, new Vector3(3132,0,2611), true, new int[]{54}),
			new NavLoc(54, new Vector3(3143,0,2585), true, new int[]{55}),
			new NavLoc(55, new Vector3(3150,0,2564), true, new int[]{56}),
			new NavLoc(56, new Vector3(3152,0,2556), true, new int[]{57}),
			new NavLoc(57, new Vector3(3175,0,2461), true, new int[]{58}),
			new NavLoc(58, new Vector3(3186,0,2419), true, new int[]{59}),
			new NavLoc(59, new Vector3(3204,0,2428), true, new int[]{60}),
			new NavLoc(60, new Vector3(3246,0,2441), true, new int[]{61}),
			new NavLoc(61, new Vector3(3246,0,2441), true, new int[]{62}),
			new NavLoc(62, new Vector3(3519,0,2536), true, new int[]{63}),
			new NavLoc(63, new Vector3(3620,0,2569), true, new int[]{64}),
			new NavLoc(64, new Vector3(3657,0,2582), true, new int[]{65}),
			new NavLoc(65, new Vector3(3652,0,2617), true, new int[]{66}),
			new NavLoc(66, new Vector3(3616,0,2809), true, new int[]{67}),
			new NavLoc(67, new Vector3(3609,0,2857), true, new int[]{68}),
			new NavLoc(68, new Vector3(3603,0,2882), true, new int[]{69}),
			new NavLoc(69, new Vector3(3600,0,2901), true, new int[]{70}),
			new NavLoc(70, new Vector3(3544,0,3216), true, new int[]{71}),
			new NavLoc(71, new Vector3(3542,0,3229), true, new int[]{72}),
			new NavLoc(72, new Vector3(3519,0,3552), true, new int[]{73}),
			new NavLoc(73, new Vector3(3514,0,3863), true, new int[]{74}),
			new NavLoc(74, new Vector3(3488,0,4180), true, new int[]{75}),
			new NavLoc(75, new Vector3(3495,0,4235), true, new int[]{76}),
			new NavLoc(76, new Vector3(3490,0,4303), true, new int[]{77}),
			new NavLoc(77, new Vector3(3480,0,4347), true, new int[]{78}),
			new NavLoc(78, new Vector3(3469,0,4409), true, new int[]{79}),
			new NavLoc(79, new Vector3(3408,0,4409), true, new int[]{80}),
			new NavLoc(80, new Vector3(3354,0,4394), true, new int[]{81}),
			new NavLoc(81, new Vector3(3266,0,4367), true, new int[]{82}),
			new NavLoc(82, new Vector3(3266,0,4367), true, new int[]{83}),
			new NavLoc(83, new Vector3(3255,0,4363), true, new int[]{84}),
			new NavLoc(84, new Vector3(3189,0,4347), true, new int[]{85}),
			new NavLoc(85, new Vector3(2571,0,4206), true, new int[]{86}),
			new NavLoc(86, new Vector3(2170,0,4143), true, new int[]{87}),
			new NavLoc(87, new Vector3(2104,0,4143), true, new int[]{88}),
			new NavLoc(88, new Vector3(1890,0,4143), true, new int[]{89}),
			new NavLoc(89, new Vector3(1788,0,4143), true, new int[]{90}),
			new NavLoc(90, new Vector3(1762,0,4149), true, new int[]{91}),
			new NavLoc(91, new Vector3(1573,0,4182), true, new int[]{92}),
			new NavLoc(92, new Vector3(1407,0,4253), true, new int[]{93}),
			new NavLoc(93, new Vector3(1219,0,4437), true, new int[]{94}),
			new NavLoc(94, new Vector3(1143,0,4512), true, new int[]{95}),
			new NavLoc(95, new Vector3(1126,0,4530), true, new int[]{96}),
			new NavLoc(96, new Vector3(1104,0,4551), true, new int[]{97}),
			new NavLoc(97, new Vector3(1083,0,4519), true, new int[]{98}),
			new NavLoc(98, new Vector3(852,0,4279), true, new int[]{99}),
			new NavLoc(99, new Vector3(757,0,4190), true, new int[]{100}),
			new NavLoc(100, new Vector3(740,0,4175), true, new int[]{101}),
			new NavLoc(101, new Vector3(634,0,4083), true, new int[]{102}),
			new NavLoc(102, new Vector3(535,0,3997), true, new int[]{103}),
			new NavLoc(103, new Vector3(460,0,3944), true, new int[]{104}),
			new NavLoc(104, new Vector3(315,0,3856), true, new int[]{105}),
			new NavLoc(105, new Vector3(194,0,3786), true, new int[]{106}),
			new NavLoc(106, new Vector3(154,0,3761), true, new int[]{107}),
			new NavLoc(107, new Vector3(58,0,3704), true, new int[]{108}),
			new NavLoc(108, new Vector3(-38,0,3647), true, new int[]{109}),
			new NavLoc(109, new Vector3(-407,0,3474), true, new int[]{110}),
			new NavLoc(110, new Vector3(-412,0,3471), true, new int[]{111}),
			new NavLoc(111, new Vector3(-476,0,3449), true, new int[]{112}),
			new NavLoc(112, new Vector3(-491,0,3442), true, new int[]{113}),
			new NavLoc(113, new Vector3(-540,0,3425), true, new int[]{114}),
			new NavLoc(114, new Vector3(-720,0,3364), true, new int[]{115}),
			new NavLoc(115, new Vector3(-707,0,3368), true, new int[]{116}),
			new NavLoc(116, new Vector3(-764,0,3348), true, new int[]{117}),
			new NavLoc(117, new Vector3(-791,0,3339), true, new int[]{118}),
			new NavLoc(118, new Vector3(-813,0,3335), true, new int[]{119}),
			new NavLoc(119, new Vector3(-1089,0,3262), true, new int[]{120}),
			new NavLoc(120, new Vector3(-1122,0,3254), true, new int[]{121}),
			new NavLoc(121, new Vector3(-1247,0,3223), true, new int[]{122}),
			new NavLoc(122, new Vector3(-1271,0,3216), true, new int[]{123}),
			new NavLoc(123, new Vector3(-1463,0,3172), true, new int[]{124}),
			new NavLoc(124, new Vector3(-1463,0,3172), true, new int[]{125}),
			new NavLoc(125, new Vector3(-1545,0,3152), true, new int[]{126}),
			new NavLoc(126, new Vector3(-1551,0,3149), true, new int[]{127}),
			new NavLoc(127, new Vector3(-1754,0,3102), true, new int[]{128}),
			new NavLoc(128, new Vector3(-2606,0,2877), true, new int[]{129}),
			new NavLoc(129, new Vector3(-2688,0,2857), true, new int[]{130}),
			new NavLoc(130, new Vector3(-2903,0,2802), true, new int[]{131}),
			new NavLoc(131, new Vector3(-3120,0,2752), true, new int[]{132}),
			new NavLoc(132, new Vector3(-3277,0,2712), true, new int[]{133}),
			new NavLoc(133, new Vector3(-3758,0,2597), true, new int[]{134}),
			new NavLoc(134, new Vector3(-4724,0,2533), true, new int[]{135}),
			new NavLoc(135, new Vector3(-4769,0,2533), true, new int[]{136}),
			new NavLoc(136, new Vector3(-4811,0,2529), true, new int[]{137}),
			new NavLoc(137, new Vector3(-4838,0,2529), true, new int[]{138}),
			new NavLoc(138, new Vector3(-4845,0,2529), true, new int[]{139}),
			new NavLoc(139, new Vector3(-4955,0,2522), true, new int[]{140}),
			new NavLoc(140, new Vector3(-5149,0,2510), true, new int[]{141}),
			new NavLoc(141, new Vector3(-5387,0,2487), true, new int[]{142}),
			new NavLoc(142, new Vector3(-5423,0,2485), true, new int[]{143}),
			new NavLoc(143, new Vector3(-5434,0,2485), true, new int[]{144}),
			new NavLoc(144, new Vector3(-5454,0,2483), true, new int[]{145}),
			new NavLoc(145, new Vector3(-5563,0,2472), true, new int[]{146}),
			new NavLoc(146, new Vector3(-5606,0,2461), true, new int[]{147}),
			new NavLoc(147, new Vector3(-5661,0,2439), true, new int[]{148}),
			new NavLoc(148, new Vector3(-5795,0,2386), true, new int[]{149}),
			new NavLoc(149, new Vector3(-5954,0,2327), true, new int[]{150}),
			new NavLoc(150, new Vector3(-6139,0,2250), true, new int[]{151}),
			new NavLoc(151, new Vector3(-6360,0,2153), true, new int[]{152}),
			new NavLoc(152, new Vector3(-6390,0,2133), true, new int[]{153}),
			new NavLoc(153, new Vector3(-6398,0,2083), true, new int[]{154}),
			new NavLoc(154, new Vector3(-6416,0,1994), true, new int[]{155}),
			new NavLoc(155, new Vector3(-6582,0,2030), true, new int[]{156}),
			new NavLoc(156, new Vector3(-6588,0,2034), true, new int[]{157}),
			new NavLoc(157, new Vector3(-6607,0,2058), true, new int[]{158}),
			new NavLoc(158, new Vector3(-6649,0,2065), true, new int[]{159}),
			new NavLoc(159, new Vector3(-6657,0,2072), true, new int[]{160}),
			new NavLoc(160, new Vector3(-6664,0,2074), true, new int[]{161}),
			new NavLoc(161, new Vector3(-6668,0,2074), true, new int[]{162}),
			new NavLoc(162, new Vector3(-6677,0,2072), true, new int[]{163}),
			new NavLoc(163, new Vector3(-6686,0,2065), true, new int[]{164}),
			new NavLoc(164, new Vector3(-6690,0,2058), true, new int[]{165}),
			new NavLoc(165, new Vector3(-6692,0,2050), true, new int[]{166}),
			new NavLoc(166, new Vector3(-6690,0,2041), true, new int[]{167}),
			new NavLoc(167, new Vector3(-6686,0,2034), true, new int[]{168}),
			new NavLoc(168, new Vector3(-6679,0,2028), true, new int[]{169}),
			new NavLoc(169, new Vector3(-6705,0,1937), true, new int[1])
			//END
		};

		// Route4 has 170 waypoints, ids up to 169, and spans x from 3657 (id 64) down to -6705 at
		// the last entry. It is the widest of the four routes. It starts at (1735,1493) beside the
		// other routes' starts. It is registered last, under RouteEnum.Rokah, so the table holds
		// four entries once the constructor returns.
		routes.Add(RouteEnum.Rokah,
			new RouteDef(){Type=RouteEnum.Rokah,Name="Sderot Rokah", Lat=32.09403, Lon=34.818268, route=route4});



	}

	/// <summary>
	/// Returns the field array itself, not a copy. A caller that changes an element, or the NavLoc
	/// an element points to, changes what later calls and the public field see. Unlike the
	/// constructor's routes, its last entry lists 1 as next, so following the next ids loops
	/// 1→2→3→4→1 instead of ending. This route is not in the routes table, so neither lookup by
	/// type nor lookup by name can reach it.
	/// </summary>
	public NavLoc [] getoffline()
	{
		return offilneRoute;
	}

	/// <summary>
	/// Does a direct hash lookup on the enum key. Boxed enum values compare equal by value, so any
	/// RouteEnum equal to one used in the constructor finds its entry. For a value that was never
	/// added, the Hashtable indexer returns null. Casting null to RouteDef succeeds, so the method
	/// returns null instead of throwing, and callers must check for it.
	/// </summary>
	public RouteDef getRouteByType(RouteEnum type)
	{
		// The explicit cast assumes every stored value is a RouteDef, which holds for everything
		// the constructor adds. Because routes is public, a value of another type put in under
		// this key from outside would make the cast throw InvalidCastException.
		return (RouteDef)routes[type];
	}



	/// <summary>
	/// Scans the stored values one by one, since the table is keyed by enum and not by name. With
	/// four routes that is at most four comparisons. Matching is exact and case-sensitive, so
	/// "holon" or "Holon " finds nothing. A null name matches no route whose Name is set, and an
	/// empty table also gives null.
	/// </summary>
	public RouteDef getRouteByName(String name)
	{
		// The typed foreach variable casts each value to RouteDef as it goes. A value of any other
		// type in the table would throw InvalidCastException here, not be skipped.
		foreach(RouteDef def in routes.Values)
		{
			// String == compares the characters, not the object references. A name built at run
			// time still matches the literal given in the constructor.
			if (def.Name == name)
			{
				// Returns on the first match in the hashtable's enumeration order. The four names
				// are distinct ("Holon To Rishon", "Holon", "Tel Aviv", "Sderot Rokah"), so at
				// most one can match. If two routes ever shared a name, which one wins would
				// depend on hash order, not on the order of the Add calls.
				return def;
			}
		}
		// Reached only when no value's Name equals the argument, including when the table is
		// empty.
		return null;
	}

	/// <summary>
	/// Builds a new array on every call, so callers may change it freely. Its order follows the
	/// Hashtable's enumeration, not the order routes were added or the order of RouteEnum values. A
	/// position in this array therefore says nothing about which enum key the route has. To go from
	/// a chosen name back to its route, pass the string to getRouteByName.
	/// </summary>
	public String [] getAllRouteNames()
	{
		// Sized from Count before the loop. The loop visits exactly Count values, so every slot is
		// filled and i ends equal to Count. With four routes, names has length 4. If the table
		// were changed while the loop ran, the enumerator would throw InvalidOperationException.
		String [] names = new String[routes.Count];
		// Write position in names, advanced once per value so that slots fill from 0 upward with
		// no gaps.
		int i = 0;
		foreach (RouteDef def in routes.Values)
		{
			// Copies the reference to the route's Name. A route whose Name was null would leave a
			// null entry in the array.
			names[i] = def.Name;
			i++;
		}
		// An empty table yields a zero-length array, never null, so callers can loop over the
		// result without a null check.
		return names;
	}
}
