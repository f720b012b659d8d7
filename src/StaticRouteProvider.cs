/*
 * Builds a fixed, ordered list of MapPoint entries for one RouteEnum value and hands them out one
 * at a time. The constructor stores the route and immediately fills the list through
 * initPositions. initPositions picks one of three hard-coded sequences: one for Rokah, one for
 * TelAvivR1, and a shared one for every other enum value. GetNextLonLat then walks that list with
 * a private cursor, moving one entry per call and staying on the last entry once the end is
 * reached. The list and cursor last as long as the instance, and nothing in the class resets the
 * cursor, so replaying a route means constructing a new provider.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// A plain class with no base type, so it is created with new and keeps its state in ordinary
/// fields. Each instance owns its own list and cursor, so two providers built for the same route
/// advance independently of each other.
/// </summary>
public class StaticRouteProvider  
{
	/// <summary>
	/// Selects which sequence initPositions loads. It is public and can be reassigned, but the list
	/// is built only once, in the constructor. Assigning a different value afterwards therefore
	/// leaves the points returned by GetNextLonLat unchanged.
	/// </summary>
	public RouteEnum route;

	/// <summary>
	/// Position in staticRoute of the entry most recently returned. It starts at 0 and
	/// GetNextLonLat increments it before reading, so the first call yields entry 1. It never grows
	/// past staticRoute.Count - 1.
	/// </summary>
	private int index = 0;
	/// <summary>
	/// Non-generic ArrayList that only ever receives MapPoint objects, which is why GetNextLonLat
	/// casts each element it reads. Entries are handed out in insertion order, and repeated equal
	/// points are kept as separate entries rather than merged.
	/// </summary>
	private ArrayList staticRoute = new ArrayList();

	/// <summary>
	/// Every instance is fully populated by the time the constructor returns, so GetNextLonLat can
	/// be called straight away without any separate setup call.
	/// </summary>
	public StaticRouteProvider(RouteEnum iroute)
	{
		route = iroute;
		// route must be assigned before this call because initPositions branches on the field, not
		// on the parameter. With the two lines swapped, the list would be built for
		// default(RouteEnum) instead of iroute.
		initPositions();
	}
	
	/// <summary>
	/// Appends one hard-coded sequence of points to staticRoute, chosen by route. Every branch adds
	/// at least one point, so the list is never empty after construction, and GetNextLonLat depends
	/// on that when it reads staticRoute[Count - 1]. The method only appends and never clears the
	/// list. A second call on the same instance would add another copy of the sequence after the
	/// first.
	/// </summary>
	private void initPositions() {

		// Rokah sequence of 170 entries, at indices 0 through 169. Only the first entry passes a
		// third constructor argument, the enum name from route.ToString(); the rest are built from
		// two doubles each.
		if (route == RouteEnum.Rokah) {
			// This entry sits at index 0. GetNextLonLat advances the cursor before reading, so it
			// never returns this entry; the entry serves only as the start of the list.
			staticRoute.Add(new MapPoint(32.09400047918050, 34.81829702854160, route.ToString()));
			staticRoute.Add(new MapPoint(32.09404146031580, 34.81835067272190));
			staticRoute.Add(new MapPoint(32.09486108302260, 34.81943964958190));
			staticRoute.Add(new MapPoint(32.09539383778190, 34.82024967670440));
			staticRoute.Add(new MapPoint(32.09573534724310, 34.82070028781890));
			staticRoute.Add(new MapPoint(32.09659595108520, 34.82147812843320));
			staticRoute.Add(new MapPoint(32.09665059259900, 34.82151031494140));
			staticRoute.Add(new MapPoint(32.09684183789720, 34.82138693332670));
			staticRoute.Add(new MapPoint(32.09686915865410, 34.82133328914640));
			staticRoute.Add(new MapPoint(32.09697844168170, 34.82118844985960));
			staticRoute.Add(new MapPoint(32.09704674357390, 34.82117235660550));
			staticRoute.Add(new MapPoint(32.09711504546610, 34.82117772102360));
			staticRoute.Add(new MapPoint(32.0971833473583, 34.8212689161301));
			staticRoute.Add(new MapPoint(32.097265309629, 34.8216015100479));
			staticRoute.Add(new MapPoint(32.0973472718997, 34.8217785358429));
			staticRoute.Add(new MapPoint(32.097511196441, 34.8219609260559));
			staticRoute.Add(new MapPoint(32.098276177634, 34.8231410980225));
			staticRoute.Add(new MapPoint(32.0983581399047, 34.8232001066208));
			staticRoute.Add(new MapPoint(32.0984537625538, 34.8232483863831));
			staticRoute.Add(new MapPoint(32.0986176870952, 34.8232698440552));
			staticRoute.Add(new MapPoint(32.0986723286089, 34.8233020305634));
			staticRoute.Add(new MapPoint(32.0988089323934, 34.8234307765961));
			staticRoute.Add(new MapPoint(32.0993963286666, 34.8232483863831));
			staticRoute.Add(new MapPoint(32.0998744419122, 34.8231035470963));
			staticRoute.Add(new MapPoint(32.1001203287242, 34.8230230808258));
			// Same two values as the line above. Both are kept, so GetNextLonLat returns equal
			// points on two consecutive calls here. Equal neighbouring pairs occur again further
			// down this branch, each adding one extra call at the same position.
			staticRoute.Add(new MapPoint(32.1001203287242, 34.8230230808258));
			staticRoute.Add(new MapPoint(32.1003252344009, 34.8229587078094));
			staticRoute.Add(new MapPoint(32.1005847815914, 34.822878241539));
			staticRoute.Add(new MapPoint(32.1007760268896, 34.8228621482849));
			staticRoute.Add(new MapPoint(32.1008306684034, 34.8228514194489));
			staticRoute.Add(new MapPoint(32.1011448571076, 34.8229318857193));
			staticRoute.Add(new MapPoint(32.101431725055, 34.8231303691864));
			staticRoute.Add(new MapPoint(32.1015000269472, 34.8232001066208));
			staticRoute.Add(new MapPoint(32.1016639514886, 34.823409318924));
			staticRoute.Add(new MapPoint(32.1018278760299, 34.8238706588745));
			staticRoute.Add(new MapPoint(32.1018415364084, 34.8239886760712));
			staticRoute.Add(new MapPoint(32.1018688571653, 34.8242086172104));
			staticRoute.Add(new MapPoint(32.1018551967868, 34.8245680332184));
			staticRoute.Add(new MapPoint(32.1018278760299, 34.8246967792511));
			staticRoute.Add(new MapPoint(32.1018278760299, 34.8246967792511));
			staticRoute.Add(new MapPoint(32.1017595741377, 34.8249703645706));
			staticRoute.Add(new MapPoint(32.1015819892179, 34.8252975940704));
			staticRoute.Add(new MapPoint(32.101431725055, 34.8253887891769));
			staticRoute.Add(new MapPoint(32.1008853099172, 34.825587272644));
			staticRoute.Add(new MapPoint(32.1006804042405, 34.8256516456604));
			staticRoute.Add(new MapPoint(32.1006804042405, 34.8256516456604));
			staticRoute.Add(new MapPoint(32.0999427438044, 34.8258286714554));
			staticRoute.Add(new MapPoint(32.0996695362355, 34.8258072137833));
			staticRoute.Add(new MapPoint(32.0994919513157, 34.8257267475128));
			staticRoute.Add(new MapPoint(32.099287045639, 34.8256301879883));
			staticRoute.Add(new MapPoint(32.0992460645037, 34.8255604505539));
			staticRoute.Add(new MapPoint(32.0992324041252, 34.8256087303162));
			staticRoute.Add(new MapPoint(32.0990958003408, 34.8257803916931));
			staticRoute.Add(new MapPoint(32.0990821399623, 34.8257911205292));
			staticRoute.Add(new MapPoint(32.0989591965563, 34.8258501291275));
			staticRoute.Add(new MapPoint(32.0988635739072, 34.8258876800537));
			staticRoute.Add(new MapPoint(32.0988225927718, 34.8258984088898));
			staticRoute.Add(new MapPoint(32.09839912104, 34.8260217905045));
			staticRoute.Add(new MapPoint(32.0982078757418, 34.8260807991028));
			staticRoute.Add(new MapPoint(32.0982488568771, 34.8261773586273));
			staticRoute.Add(new MapPoint(32.0983034983909, 34.8264026641846));
			staticRoute.Add(new MapPoint(32.0983034983909, 34.8264026641846));
			staticRoute.Add(new MapPoint(32.0987269701227, 34.8278671503067));
			staticRoute.Add(new MapPoint(32.0988772342856, 34.8284089565277));
			staticRoute.Add(new MapPoint(32.0989455361779, 34.8286074399948));
			staticRoute.Add(new MapPoint(32.0990958003408, 34.8285806179047));
			staticRoute.Add(new MapPoint(32.0999700645613, 34.8283874988556));
			staticRoute.Add(new MapPoint(32.1001886306164, 34.8283499479294));
			staticRoute.Add(new MapPoint(32.1003115740224, 34.8283177614212));
			staticRoute.Add(new MapPoint(32.1003935362931, 34.8283016681671));
			staticRoute.Add(new MapPoint(32.1018278760299, 34.8280012607574));
			staticRoute.Add(new MapPoint(32.1018825175437, 34.8279905319214));
			staticRoute.Add(new MapPoint(32.1033578384159, 34.8278671503067));
			staticRoute.Add(new MapPoint(32.1047648573958, 34.8278403282166));
			staticRoute.Add(new MapPoint(32.1061991971326, 34.8277008533478));
			staticRoute.Add(new MapPoint(32.1064587443231, 34.827738404274));
			staticRoute.Add(new MapPoint(32.1067592726489, 34.8277115821838));
			staticRoute.Add(new MapPoint(32.1069641783256, 34.8276579380035));
			staticRoute.Add(new MapPoint(32.1072510462729, 34.8275989294052));
			// Reading each entry in turn is the only way points are consumed, so moving, adding or
			// removing a line anywhere in a branch shifts which call returns every later point in
			// that branch.
			staticRoute.Add(new MapPoint(32.1072510462729, 34.8272716999054));
			staticRoute.Add(new MapPoint(32.1071690840023, 34.8269820213318));
			staticRoute.Add(new MapPoint(32.1070598009747, 34.8265099525452));
			staticRoute.Add(new MapPoint(32.1070598009747, 34.8265099525452));
			staticRoute.Add(new MapPoint(32.1070324802178, 34.8264509439468));
			staticRoute.Add(new MapPoint(32.1069641783256, 34.8260968923569));
			staticRoute.Add(new MapPoint(32.1063221405386, 34.8227816820145));
			staticRoute.Add(new MapPoint(32.1060352725912, 34.8206305503845));
			staticRoute.Add(new MapPoint(32.1060352725912, 34.8202764987946));
			staticRoute.Add(new MapPoint(32.1060352725912, 34.8191285133362));
			staticRoute.Add(new MapPoint(32.1060352725912, 34.8185813426971));
			staticRoute.Add(new MapPoint(32.1060625933481, 34.8184418678284));
			staticRoute.Add(new MapPoint(32.106212857511, 34.8174279928207));
			staticRoute.Add(new MapPoint(32.1065407065937, 34.8165374994278));
			staticRoute.Add(new MapPoint(32.1073739896789, 34.8155289888382));
			staticRoute.Add(new MapPoint(32.1077154991401, 34.8151212930679));
			staticRoute.Add(new MapPoint(32.1077974614108, 34.8150300979614));
			staticRoute.Add(new MapPoint(32.1078930840599, 34.8149120807648));
			staticRoute.Add(new MapPoint(32.107742819897, 34.8147994279861));
			staticRoute.Add(new MapPoint(32.1066499896213, 34.8135602474213));
			staticRoute.Add(new MapPoint(32.1062538386464, 34.8130506277084));
			staticRoute.Add(new MapPoint(32.1061855367542, 34.8129594326019));
			staticRoute.Add(new MapPoint(32.1057620650223, 34.8123908042908));
			staticRoute.Add(new MapPoint(32.1053795744259, 34.8118597269058));
			staticRoute.Add(new MapPoint(32.1051336876138, 34.8114573955536));
			staticRoute.Add(new MapPoint(32.1047375366389, 34.8106795549393));
			staticRoute.Add(new MapPoint(32.1044096875562, 34.8100304603577));
			staticRoute.Add(new MapPoint(32.1043004045286, 34.8098158836365));
			staticRoute.Add(new MapPoint(32.1040408573382, 34.8093008995056));
			staticRoute.Add(new MapPoint(32.1037813101477, 34.8087859153748));
			staticRoute.Add(new MapPoint(32.1030026685763, 34.8068064451218));
			staticRoute.Add(new MapPoint(32.1029890081978, 34.8067796230316));
			staticRoute.Add(new MapPoint(32.1028797251703, 34.8064363002777));
			staticRoute.Add(new MapPoint(32.1028524044134, 34.8063558340073));
			staticRoute.Add(new MapPoint(32.1027704421427, 34.8060929775238));
			staticRoute.Add(new MapPoint(32.1024972345738, 34.8051273822784));
			staticRoute.Add(new MapPoint(32.1025108949522, 34.8051971197128));
			staticRoute.Add(new MapPoint(32.1024289326815, 34.8048913478851));
			staticRoute.Add(new MapPoint(32.1023879515462, 34.8047465085983));
			staticRoute.Add(new MapPoint(32.1023606307893, 34.8046284914017));
			staticRoute.Add(new MapPoint(32.1020327817066, 34.8031479120255));
			staticRoute.Add(new MapPoint(32.1019918005713, 34.8029708862305));
			staticRoute.Add(new MapPoint(32.1018551967868, 34.8023003339767));
			staticRoute.Add(new MapPoint(32.1018278760299, 34.802171587944));
			staticRoute.Add(new MapPoint(32.1016229703532, 34.8011416196823));
			staticRoute.Add(new MapPoint(32.1016229703532, 34.8011416196823));
			staticRoute.Add(new MapPoint(32.1015273477041, 34.8007017374039));
			staticRoute.Add(new MapPoint(32.1015273477041, 34.8006695508957));
			staticRoute.Add(new MapPoint(32.101308781649, 34.7995805740356));
			staticRoute.Add(new MapPoint(32.1002842532655, 34.7950100898743));
			staticRoute.Add(new MapPoint(32.1001886306164, 34.7945702075958));
			staticRoute.Add(new MapPoint(32.0999427438044, 34.7934168577194));
			staticRoute.Add(new MapPoint(32.0997105173708, 34.792252779007));
			staticRoute.Add(new MapPoint(32.099532932451, 34.7914105653763));
			staticRoute.Add(new MapPoint(32.0990138380701, 34.788830280304));
			staticRoute.Add(new MapPoint(32.0987269701227, 34.7836482524872));
			staticRoute.Add(new MapPoint(32.0987269701227, 34.7834068536758));
			staticRoute.Add(new MapPoint(32.0986996493658, 34.7831815481186));
			staticRoute.Add(new MapPoint(32.0986996493658, 34.7830367088318));
			staticRoute.Add(new MapPoint(32.0986996493658, 34.7829991579056));
			staticRoute.Add(new MapPoint(32.0986723286089, 34.7824090719223));
			staticRoute.Add(new MapPoint(32.0986176870952, 34.7813683748245));
			staticRoute.Add(new MapPoint(32.0985084040676, 34.7800916433334));
			staticRoute.Add(new MapPoint(32.0985084040676, 34.7798985242844));
			staticRoute.Add(new MapPoint(32.0985084040676, 34.779839515686));
			staticRoute.Add(new MapPoint(32.0984947436891, 34.7797322273254));
			staticRoute.Add(new MapPoint(32.0984401021754, 34.7791475057602));
			staticRoute.Add(new MapPoint(32.09839912104, 34.7789168357849));
			staticRoute.Add(new MapPoint(32.0982898380125, 34.7786217927933));
			staticRoute.Add(new MapPoint(32.0980576115789, 34.7779029607773));
			staticRoute.Add(new MapPoint(32.09778440401, 34.7770500183105));
			staticRoute.Add(new MapPoint(32.0974428945488, 34.776057600975));
			staticRoute.Add(new MapPoint(32.0969921020601, 34.7748720645905));
			staticRoute.Add(new MapPoint(32.096896479411, 34.7747111320496));
			staticRoute.Add(new MapPoint(32.0966779133558, 34.7746682167053));
			staticRoute.Add(new MapPoint(32.0962681020025, 34.7745716571808));
			staticRoute.Add(new MapPoint(32.0964320265438, 34.7736811637878));
			staticRoute.Add(new MapPoint(32.0964456869223, 34.7736489772797));
			staticRoute.Add(new MapPoint(32.0965686303283, 34.7735470533371));
			staticRoute.Add(new MapPoint(32.0965959510852, 34.7733217477798));
			staticRoute.Add(new MapPoint(32.0966232718421, 34.7732788324356));
			staticRoute.Add(new MapPoint(32.0966369322205, 34.7732412815094));
			staticRoute.Add(new MapPoint(32.0966369322205, 34.7732198238373));
			staticRoute.Add(new MapPoint(32.0966232718421, 34.773171544075));
			staticRoute.Add(new MapPoint(32.0965959510852, 34.7731232643127));
			staticRoute.Add(new MapPoint(32.0965686303283, 34.7731018066406));
			staticRoute.Add(new MapPoint(32.0965276491929, 34.7730910778046));
			staticRoute.Add(new MapPoint(32.0964866680576, 34.7731018066406));
			staticRoute.Add(new MapPoint(32.0964456869223, 34.7731232643127));
			staticRoute.Add(new MapPoint(32.0964320265438, 34.773160815239));
			// Last Rokah entry, at index 169. Once the cursor reaches 169, every later call to
			// GetNextLonLat returns this same point again.
			staticRoute.Add(new MapPoint(32.096008554812, 34.7730213403702));
		}

		else if (route == RouteEnum.TelAvivR1) {
			// TelAvivR1 sequence of 152 entries, at indices 0 through 151. As with Rokah, only the
			// first entry carries route.ToString() as a third argument. This branch is reached
			// only when route is not Rokah, because the if/else chain tests Rokah first.
			staticRoute.Add(new MapPoint(32.09316719609530, 34.77941036224370, route.ToString()));
			staticRoute.Add(new MapPoint(32.0930442526893, 34.7795927524567));
			staticRoute.Add(new MapPoint(32.092730063985, 34.7800701856613));
			staticRoute.Add(new MapPoint(32.0923885545239, 34.7807675600052));
			staticRoute.Add(new MapPoint(32.0922656111178, 34.7808212041855));
			staticRoute.Add(new MapPoint(32.092088026198, 34.7807675600052));
			staticRoute.Add(new MapPoint(32.0920333846843, 34.780740737915));
			staticRoute.Add(new MapPoint(32.0922519507394, 34.7789597511292));
			staticRoute.Add(new MapPoint(32.0923339130101, 34.7782891988754));
			staticRoute.Add(new MapPoint(32.0924022149023, 34.7775596380234));
			staticRoute.Add(new MapPoint(32.0924978375514, 34.7763687372208));
			staticRoute.Add(new MapPoint(32.0924431960376, 34.7763472795486));
			staticRoute.Add(new MapPoint(32.0923475733885, 34.7763204574585));
			staticRoute.Add(new MapPoint(32.0922519507394, 34.7770124673843));
			staticRoute.Add(new MapPoint(32.0922109696041, 34.7775328159332));
			staticRoute.Add(new MapPoint(32.0921290073334, 34.7782409191132));
			staticRoute.Add(new MapPoint(32.092088026198, 34.7785466909409));
			staticRoute.Add(new MapPoint(32.0920743658196, 34.7787183523178));
			staticRoute.Add(new MapPoint(32.0920060639274, 34.7795176506042));
			staticRoute.Add(new MapPoint(32.0917874978722, 34.7813093662262));
			staticRoute.Add(new MapPoint(32.0915689318171, 34.7828382253647));
			staticRoute.Add(new MapPoint(32.090954214787, 34.7828274965286));
			staticRoute.Add(new MapPoint(32.0908722525164, 34.7828221321106));
			staticRoute.Add(new MapPoint(32.0908585921379, 34.7829401493073));
			staticRoute.Add(new MapPoint(32.0908585921379, 34.7830098867416));
			staticRoute.Add(new MapPoint(32.090831271381, 34.7836911678314));
			staticRoute.Add(new MapPoint(32.0908585921379, 34.7844690084457));
			staticRoute.Add(new MapPoint(32.0908585921379, 34.7851181030273));
			staticRoute.Add(new MapPoint(32.0908585921379, 34.7865289449692));
			// Trailing zeros in a double literal do not change its value, so 34.7871297597885000
			// is the same number as 34.7871297597885. The same holds on the other lines in this
			// branch written that way.
			staticRoute.Add(new MapPoint(32.0908585921379, 34.7871297597885000));
			staticRoute.Add(new MapPoint(32.0908585921379, 34.7871887683868000));
			staticRoute.Add(new MapPoint(32.0908585921379, 34.7880095243454));
			staticRoute.Add(new MapPoint(32.0908859128948, 34.7887498140335));
			staticRoute.Add(new MapPoint(32.0909405544086, 34.7904986143112));
			staticRoute.Add(new MapPoint(32.090954214787, 34.7906595468521));
			staticRoute.Add(new MapPoint(32.0910361770577, 34.7918504476547000));
			staticRoute.Add(new MapPoint(32.0910908185715, 34.7941517829895));
			staticRoute.Add(new MapPoint(32.0911181393284, 34.7947365045547));
			staticRoute.Add(new MapPoint(32.0911181393284, 34.795133471489));
			staticRoute.Add(new MapPoint(32.0911181393284, 34.7953480482101));
			staticRoute.Add(new MapPoint(32.0911181393284, 34.7956001758575000));
			staticRoute.Add(new MapPoint(32.0911454600853, 34.7965013980865));
			staticRoute.Add(new MapPoint(32.0911044789499, 34.7969037294388));
			staticRoute.Add(new MapPoint(32.0910771581931, 34.79711830616));
			staticRoute.Add(new MapPoint(32.0908859128948, 34.7977781295776));
			staticRoute.Add(new MapPoint(32.0906946675966, 34.7979712486267));
			staticRoute.Add(new MapPoint(32.0906127053259, 34.798030257225));
			staticRoute.Add(new MapPoint(32.0905307430552, 34.7980678081512));
			staticRoute.Add(new MapPoint(32.0904351204061, 34.7980678081512));
			staticRoute.Add(new MapPoint(32.0901892335941, 34.798019528389));
			staticRoute.Add(new MapPoint(32.0899979882958, 34.7979873418808));
			staticRoute.Add(new MapPoint(32.0897794222407, 34.7979873418808));
			staticRoute.Add(new MapPoint(32.089574516564, 34.798019528389));
			staticRoute.Add(new MapPoint(32.0893559505089, 34.7980999946594));
			staticRoute.Add(new MapPoint(32.0891510448322, 34.7981804609299));
			staticRoute.Add(new MapPoint(32.0890007806693, 34.7982609272003));
			staticRoute.Add(new MapPoint(32.0890007806693, 34.7984379529953));
			staticRoute.Add(new MapPoint(32.0889597995339, 34.7985398769379));
			staticRoute.Add(new MapPoint(32.0889324787771, 34.7986471652985));
			staticRoute.Add(new MapPoint(32.0888778372633, 34.7987920045853));
			staticRoute.Add(new MapPoint(32.0888368561279, 34.7988724708557));
			staticRoute.Add(new MapPoint(32.0887412334788, 34.7990494966507));
			staticRoute.Add(new MapPoint(32.0886046296944, 34.7991782426834));
			staticRoute.Add(new MapPoint(32.0885226674237, 34.7992211580276));
			staticRoute.Add(new MapPoint(32.0883724032608, 34.7992426156998));
			staticRoute.Add(new MapPoint(32.0881811579625, 34.7992694377899));
			staticRoute.Add(new MapPoint(32.0879625919074, 34.7992587089539));
			staticRoute.Add(new MapPoint(32.0876347428247, 34.7991782426834));
			staticRoute.Add(new MapPoint(32.0865555729275, 34.7988295555115));
			staticRoute.Add(new MapPoint(32.0857496105992, 34.7984808683395));
			staticRoute.Add(new MapPoint(32.0853807803811, 34.7983199357986));
			staticRoute.Add(new MapPoint(32.0851212331907, 34.7982233762741));
			staticRoute.Add(new MapPoint(32.0847387425942, 34.7980624437332));
			staticRoute.Add(new MapPoint(32.083905459509, 34.7978693246841));
			staticRoute.Add(new MapPoint(32.0830721764238, 34.7977620363235));
			staticRoute.Add(new MapPoint(32.0822252329601, 34.7977298498154));
			staticRoute.Add(new MapPoint(32.0820749687972, 34.7977298498154));
			staticRoute.Add(new MapPoint(32.081760780093, 34.797660112381));
			staticRoute.Add(new MapPoint(32.0815558744163, 34.7975796461105));
			staticRoute.Add(new MapPoint(32.0809684781431, 34.7973704338074));
			staticRoute.Add(new MapPoint(32.080626968682, 34.7972470521927));
			staticRoute.Add(new MapPoint(32.0802854592208, 34.7971022129059));
			staticRoute.Add(new MapPoint(32.0799029686244, 34.7969037294388));
			staticRoute.Add(new MapPoint(32.0794248553787, 34.7965711355209));
			staticRoute.Add(new MapPoint(32.0790150440254, 34.7961205244064));
			staticRoute.Add(new MapPoint(32.0787554968349, 34.7958898544312));
			staticRoute.Add(new MapPoint(32.0777719495868, 34.7949296236038));
			staticRoute.Add(new MapPoint(32.0770342891507, 34.7942322492599));
			staticRoute.Add(new MapPoint(32.0762829683362, 34.7937870025635));
			staticRoute.Add(new MapPoint(32.0761600249302, 34.793706536293));
			staticRoute.Add(new MapPoint(32.075818515469, 34.79352414608));
			staticRoute.Add(new MapPoint(32.0750262135192, 34.7932022809982));
			staticRoute.Add(new MapPoint(32.0744114964891, 34.7930735349655));
			staticRoute.Add(new MapPoint(32.073427949241, 34.7929608821869));
			staticRoute.Add(new MapPoint(32.0720072698827, 34.7928106784821));
			staticRoute.Add(new MapPoint(32.0702177603062, 34.7926926612854));
			staticRoute.Add(new MapPoint(32.0691659111659, 34.7925317287445));
			staticRoute.Add(new MapPoint(32.0679911186196, 34.7921776771545));
			staticRoute.Add(new MapPoint(32.0670348921284, 34.791710972786));
			staticRoute.Add(new MapPoint(32.066105986394, 34.7910618782043));
			staticRoute.Add(new MapPoint(32.0652317221735, 34.7901928424835));
			staticRoute.Add(new MapPoint(32.0648082504417, 34.7896885871887));
			staticRoute.Add(new MapPoint(32.0646443259003, 34.7894793748856));
			staticRoute.Add(new MapPoint(32.0642481749254, 34.7890073060989));
			staticRoute.Add(new MapPoint(32.0634831937324, 34.7880578041077));
			staticRoute.Add(new MapPoint(32.0627455332964, 34.787392616272));
			staticRoute.Add(new MapPoint(32.0624859861059, 34.7871994972229));
			staticRoute.Add(new MapPoint(32.0620761747525, 34.7869312763214));
			staticRoute.Add(new MapPoint(32.0611609293967, 34.7864806652069));
			staticRoute.Add(new MapPoint(32.0602456840408, 34.7861802577972));
			staticRoute.Add(new MapPoint(32.0595216839831, 34.785960316658));
			staticRoute.Add(new MapPoint(32.0591665141436, 34.7858530282974));
			staticRoute.Add(new MapPoint(32.0574726272163, 34.7853219509125));
			staticRoute.Add(new MapPoint(32.0567213064018, 34.7850912809372));
			staticRoute.Add(new MapPoint(32.0551503628805, 34.7845494747162));
			staticRoute.Add(new MapPoint(32.0547268911487, 34.7844582796097));
			staticRoute.Add(new MapPoint(32.054521985472, 34.7844099998474));
			staticRoute.Add(new MapPoint(32.0542624382815, 34.7843563556671));
			staticRoute.Add(new MapPoint(32.0538389665497, 34.7843188047409));
			staticRoute.Add(new MapPoint(32.0529237211938, 34.784163236618));
			staticRoute.Add(new MapPoint(32.0521997211362, 34.7840666770935));
			staticRoute.Add(new MapPoint(32.0511888531312, 34.7840023040771));
			staticRoute.Add(new MapPoint(32.0506151172365, 34.7838413715363));
			staticRoute.Add(new MapPoint(32.0505468153442, 34.7837287187576));
			staticRoute.Add(new MapPoint(32.0506151172365, 34.7836321592331));
			staticRoute.Add(new MapPoint(32.0507517210209, 34.7835516929626));
			staticRoute.Add(new MapPoint(32.0511068908605, 34.7834229469299));
			staticRoute.Add(new MapPoint(32.0517762494044, 34.783262014389));
			staticRoute.Add(new MapPoint(32.0520904381086, 34.7832298278809));
			staticRoute.Add(new MapPoint(32.0529510419507, 34.7832781076431));
			staticRoute.Add(new MapPoint(32.0541531552539, 34.7834229469299));
			staticRoute.Add(new MapPoint(32.0543034194168, 34.7834497690201));
			staticRoute.Add(new MapPoint(32.054399042066, 34.7831386327744));
			staticRoute.Add(new MapPoint(32.0545493062289, 34.7828489542007));
			staticRoute.Add(new MapPoint(32.0548088534193, 34.7822320461273));
			staticRoute.Add(new MapPoint(32.0554235704494, 34.7824573516846));
			staticRoute.Add(new MapPoint(32.0551093817451, 34.7830903530121));
			staticRoute.Add(new MapPoint(32.0548498345547, 34.7837394475937));
			staticRoute.Add(new MapPoint(32.0544810043366, 34.7846513986588));
			staticRoute.Add(new MapPoint(32.054125834497, 34.7854828834534));
			staticRoute.Add(new MapPoint(32.0541121741186, 34.7855687141418));
			staticRoute.Add(new MapPoint(32.0541121741186, 34.7856384515762));
			staticRoute.Add(new MapPoint(32.0541804760108, 34.7864431142807));
			staticRoute.Add(new MapPoint(32.0542214571462, 34.7866898775101));
			staticRoute.Add(new MapPoint(32.0542351175246, 34.7869580984116));
			staticRoute.Add(new MapPoint(32.0542214571462, 34.7873818874359));
			staticRoute.Add(new MapPoint(32.0541804760108, 34.7882133722305));
			staticRoute.Add(new MapPoint(32.0541668156324, 34.7886371612549));
			staticRoute.Add(new MapPoint(32.054125834497, 34.7895705699921));
			staticRoute.Add(new MapPoint(32.0535930797377, 34.7894203662872));
			staticRoute.Add(new MapPoint(32.0532379098981, 34.7893130779266));
			// Last TelAvivR1 entry, at index 151. GetNextLonLat keeps returning it on every call
			// after the cursor reaches the end.
			staticRoute.Add(new MapPoint(32.0533062117903, 34.7889912128448));
		}
		else {
			// Fallback for every RouteEnum value other than Rokah and TelAvivR1, so any enum
			// member without a branch of its own gets this sequence. The first point is tagged
			// with the literal "Route 4" rather than route.ToString(), so its tag is the same
			// whichever enum value led here. The branch holds 55 entries, at indices 0 through 54.
			staticRoute.Add(new MapPoint(32.07865345291793, 34.84438897110522, "Route 4"));

			// Together with the line above, this makes six equal entries at indices 0 to 5.
			// Because the first call returns index 1, the caller gets this same point on calls 1
			// through 5, and the position first changes on call 6.
			staticRoute.Add(new MapPoint(32.07865345291793, 34.84438897110522));
			staticRoute.Add(new MapPoint(32.07865345291793, 34.84438897110522));
			staticRoute.Add(new MapPoint(32.07865345291793, 34.84438897110522));
			staticRoute.Add(new MapPoint(32.07865345291793, 34.84438897110522));
			staticRoute.Add(new MapPoint(32.07865345291793, 34.84438897110522));
			
			// Index 6. From here the values change on every line, so each call returns a new point
			// until the run of repeats below.
			staticRoute.Add(new MapPoint(32.07842563278973, 34.84434328973293));
			staticRoute.Add(new MapPoint(32.078227987512946, 34.84430456534028));
			staticRoute.Add(new MapPoint(32.078038598410785, 34.84426508657634));
			staticRoute.Add(new MapPoint(32.07785034086555, 34.844229547306895));
			staticRoute.Add(new MapPoint(32.07766979467124, 34.84419015236199));
			staticRoute.Add(new MapPoint(32.07749859429896, 34.844153774902225));
			staticRoute.Add(new MapPoint(32.07731708418578, 34.844119576737285));
			staticRoute.Add(new MapPoint(32.077110134996474, 34.844086803495884));
			staticRoute.Add(new MapPoint(32.07688361406326, 34.84404807910323));
			staticRoute.Add(new MapPoint(32.07663802430034, 34.844005750492215));
			staticRoute.Add(new MapPoint(32.07637604791671, 34.84396534971893));
			staticRoute.Add(new MapPoint(32.07611805293709, 34.843927044421434));
			staticRoute.Add(new MapPoint(32.075858800671995, 34.84388136304915));
			// Together with the line above, this point appears on fifteen consecutive lines,
			// indices 18 through 32. GetNextLonLat therefore returns it unchanged for calls 18 to
			// 32 and moves on only at call 33.
			staticRoute.Add(new MapPoint(32.075858800671995, 34.84388136304915));
			staticRoute.Add(new MapPoint(32.075858800671995, 34.84388136304915));
			staticRoute.Add(new MapPoint(32.075858800671995, 34.84388136304915));
			staticRoute.Add(new MapPoint(32.075858800671995, 34.84388136304915));
			staticRoute.Add(new MapPoint(32.075858800671995, 34.84388136304915));
			staticRoute.Add(new MapPoint(32.075858800671995, 34.84388136304915));
			staticRoute.Add(new MapPoint(32.075858800671995, 34.84388136304915));
			staticRoute.Add(new MapPoint(32.075858800671995, 34.84388136304915));
			staticRoute.Add(new MapPoint(32.075858800671995, 34.84388136304915));
			staticRoute.Add(new MapPoint(32.075858800671995, 34.84388136304915));
			staticRoute.Add(new MapPoint(32.075858800671995, 34.84388136304915));
			staticRoute.Add(new MapPoint(32.075858800671995, 34.84388136304915));
			staticRoute.Add(new MapPoint(32.075858800671995, 34.84388136304915));
			staticRoute.Add(new MapPoint(32.075858800671995, 34.84388136304915));

			// Index 33. Distinct points resume here and continue to the end of the branch.
			staticRoute.Add(new MapPoint(32.075603529810905, 34.843834256753325));
			staticRoute.Add(new MapPoint(32.07535395864397, 34.84378664754331));
			staticRoute.Add(new MapPoint(32.0751074468717, 34.84373920597136));
			staticRoute.Add(new MapPoint(32.07486361730844, 34.843691512942314));
			staticRoute.Add(new MapPoint(32.07463512662798, 34.843646166846156));
			staticRoute.Add(new MapPoint(32.07440554630011, 34.84359864145517));
			staticRoute.Add(new MapPoint(32.074164021760225, 34.84354927204549));
			staticRoute.Add(new MapPoint(32.07390422467142, 34.843498058617115));
			staticRoute.Add(new MapPoint(32.07362493965775, 34.84343972057104));
			staticRoute.Add(new MapPoint(32.07332717254758, 34.843365205451846));
			staticRoute.Add(new MapPoint(32.07301901187748, 34.84327065758407));
			staticRoute.Add(new MapPoint(32.072702259756625, 34.84316278249025));
			staticRoute.Add(new MapPoint(32.07238156814128, 34.84304585494101));
			staticRoute.Add(new MapPoint(32.072067288681865, 34.84292180277407));
			staticRoute.Add(new MapPoint(32.07175833173096, 34.842777298763394));
			staticRoute.Add(new MapPoint(32.07145197317004, 34.84262181445956));
			staticRoute.Add(new MapPoint(32.07114779390395, 34.84245216473937));
			staticRoute.Add(new MapPoint(32.070847135037184, 34.842266673222184));
			staticRoute.Add(new MapPoint(32.070538932457566, 34.84207187779248));
			staticRoute.Add(new MapPoint(32.07021941430867, 34.84186090528965));
			staticRoute.Add(new MapPoint(32.06989662721753, 34.841640712693334));
			// Last entry of the fallback sequence, at index 54 of 55. Every call from the 54th
			// onward returns this point.
			staticRoute.Add(new MapPoint(32.069567972794175, 34.84140484593809));
		}


	}
	/// <summary>
	/// Advances the shared cursor and returns the entry it now points at. Each call uses up one
	/// entry, and the same instance cannot replay the sequence. The list always holds at least one
	/// entry, so Count - 1 is at least 0 and the read in the else branch always uses a valid index.
	/// </summary>
	public MapPoint GetNextLonLat() {

		// Worked trace with three entries: index 0 < 2, so it becomes 1 and entry 1 is returned.
		// Next, 1 < 2, so it becomes 2 and entry 2 is returned. From then on 2 < 2 is false and
		// the else branch runs on every call. With a single entry, 0 < 0 is false on the first
		// call, so entry 0 is returned.
		if( index < staticRoute.Count -1)  {	
			index++;
			// The cast succeeds for every element, because initPositions only ever adds MapPoint
			// objects to the list.
			return (MapPoint)staticRoute[index];			
		} else {
			// At the end of the list the cursor is left unchanged, so the method keeps returning
			// the final entry rather than wrapping around or throwing. The result looks like any
			// other call, so reaching the end shows up only as the same point coming back.
			return (MapPoint)(staticRoute[staticRoute.Count - 1]);
		}
	}
}
