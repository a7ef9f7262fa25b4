/*
 * Seeds a Country table with a fixed list of countries by running one multi-row SQL INSERT when
 * the repository is initialized. The statement is built once, in a static field initializer, by
 * joining literal rows, and each row starts with a new GUID string for its Id. CountryRepository
 * extends RepositoryBase<Country>. Its Initialize override lets the base initialization run first,
 * then sends the whole statement through Connection in a single call. The only state in the class
 * is that shared static string, which Initialize reads each time it runs.
 */
using ralsaLio.Models;
using System;

namespace ralsaLio.Repositories
{
    /// <summary>
    /// Its only change from RepositoryBase&lt;Country&gt; is seeding: it adds no query members of
    /// its own and overrides just Initialize. Every instance reads the same static statement text.
    /// So within one process, every instance inserts the same Id values, and every call inserts the
    /// same rows.
    /// </summary>
    public class CountryRepository : RepositoryBase<Country>
    {
        /// <summary>
        /// One INSERT naming the columns Id, NumericCode, Code and Name in that order, followed by
        /// one parenthesized tuple per country. For example, the first tuple is a quoted GUID, then
        /// 4, 'AF', 'Afghánistán'. Guid.NewGuid().ToString() gives the hyphenated 36-character
        /// form, and these values are created once when the static initializer runs, not on each
        /// Initialize. NumericCode is written unquoted, as an integer; Id, Code and Name are quoted
        /// text spliced directly into the SQL. Any added name containing a single quote must have
        /// it doubled. Every tuple ends with a comma except the last, which ends with a semicolon;
        /// tuples are listed in ascending NumericCode order.
        /// </summary>
        public static string CountryInsertStatement = "INSERT INTO Country (Id, NumericCode, Code, Name) " +
            "VALUES('" + Guid.NewGuid().ToString() + "',4,'AF','Afghánistán')," +
            "('" + Guid.NewGuid().ToString() + "',8,'AL','Albánie')," +
            "('" + Guid.NewGuid().ToString() + "',10,'AQ','Antarktida')," +
            "('" + Guid.NewGuid().ToString() + "',12,'DZ','Alžírsko')," +
            "('" + Guid.NewGuid().ToString() + "',16,'AS','Americká Samoa')," +
            "('" + Guid.NewGuid().ToString() + "',20,'AD','Andorra')," +
            "('" + Guid.NewGuid().ToString() + "',24,'AO','Angola')," +
            "('" + Guid.NewGuid().ToString() + "',28,'AG','Antigua a Barbuda')," +
            "('" + Guid.NewGuid().ToString() + "',31,'AZ','Ázerbájdžán')," +
            "('" + Guid.NewGuid().ToString() + "',32,'AR','Argentina')," +
            "('" + Guid.NewGuid().ToString() + "',36,'AU','Austrálie')," +
            "('" + Guid.NewGuid().ToString() + "',40,'AT','Rakousko')," +
            "('" + Guid.NewGuid().ToString() + "',44,'BS','Bahamy')," +
            "('" + Guid.NewGuid().ToString() + "',48,'BH','Bahrajn')," +
            "('" + Guid.NewGuid().ToString() + "',50,'BD','Bangladéš')," +
            "('" + Guid.NewGuid().ToString() + "',51,'AM','Arménie')," +
            "('" + Guid.NewGuid().ToString() + "',52,'BB','Barbados')," +
            "('" + Guid.NewGuid().ToString() + "',56,'BE','Belgie')," +
            "('" + Guid.NewGuid().ToString() + "',60,'BM','Bermudy')," +
            "('" + Guid.NewGuid().ToString() + "',64,'BT','Bhútán')," +
            "('" + Guid.NewGuid().ToString() + "',68,'BO','Bolívie')," +
            "('" + Guid.NewGuid().ToString() + "',70,'BA','Bosna a Hercegovina')," +
            "('" + Guid.NewGuid().ToString() + "',72,'BW','Botswana')," +
            "('" + Guid.NewGuid().ToString() + "',74,'BV','Bouvetův ostrov')," +
            "('" + Guid.NewGuid().ToString() + "',76,'BR','Brazílie')," +
            "('" + Guid.NewGuid().ToString() + "',84,'BZ','Belize')," +
            "('" + Guid.NewGuid().ToString() + "',86,'IO','Britské indickooceánské území')," +
            "('" + Guid.NewGuid().ToString() + "',90,'SB','Šalomounovy ostrovy')," +
            "('" + Guid.NewGuid().ToString() + "',92,'VG','Britské Panenské ostrovy')," +
            "('" + Guid.NewGuid().ToString() + "',96,'BN','Brunej Darussalam')," +
            "('" + Guid.NewGuid().ToString() + "',100,'BG','Bulharsko')," +
            "('" + Guid.NewGuid().ToString() + "',104,'MM','Myanmar')," +
            "('" + Guid.NewGuid().ToString() + "',108,'BI','Burundi')," +
            "('" + Guid.NewGuid().ToString() + "',112,'BY','Bělorusko')," +
            "('" + Guid.NewGuid().ToString() + "',116,'KH','Kambodža')," +
            "('" + Guid.NewGuid().ToString() + "',120,'CM','Kamerun')," +
            "('" + Guid.NewGuid().ToString() + "',124,'CA','Kanada')," +
            "('" + Guid.NewGuid().ToString() + "',132,'CV','Kapverdy')," +
            "('" + Guid.NewGuid().ToString() + "',136,'KY','Kajmanské ostrovy')," +
            "('" + Guid.NewGuid().ToString() + "',140,'CF','Středoafrická republika')," +
            "('" + Guid.NewGuid().ToString() + "',144,'LK','Srí Lanka')," +
            "('" + Guid.NewGuid().ToString() + "',148,'TD','Čad')," +
            "('" + Guid.NewGuid().ToString() + "',152,'CL','Chile')," +
            "('" + Guid.NewGuid().ToString() + "',156,'CN','Čína')," +
            "('" + Guid.NewGuid().ToString() + "',158,'TW','Tchaj-wan (čínská provincie)')," +
            "('" + Guid.NewGuid().ToString() + "',162,'CX','Vánoční ostrov')," +
            "('" + Guid.NewGuid().ToString() + "',166,'CC','Kokosové (Keelingovy) ostrovy')," +
            "('" + Guid.NewGuid().ToString() + "',170,'CO','Kolumbie')," +
            "('" + Guid.NewGuid().ToString() + "',174,'KM','Komory')," +
            "('" + Guid.NewGuid().ToString() + "',175,'YT','Mayotte')," +
            "('" + Guid.NewGuid().ToString() + "',178,'CG','Kongo, republika')," +
            "('" + Guid.NewGuid().ToString() + "',180,'CD','Kongo, demokratická republika')," +
            "('" + Guid.NewGuid().ToString() + "',184,'CK','Cookovy ostrovy')," +
            "('" + Guid.NewGuid().ToString() + "',188,'CR','Kostarika')," +
            "('" + Guid.NewGuid().ToString() + "',191,'HR','Chorvatsko')," +
            "('" + Guid.NewGuid().ToString() + "',192,'CU','Kuba')," +
            "('" + Guid.NewGuid().ToString() + "',196,'CY','Kypr')," +
            "('" + Guid.NewGuid().ToString() + "',203,'CZ','Česká republika')," +
            "('" + Guid.NewGuid().ToString() + "',204,'BJ','Benin')," +
            "('" + Guid.NewGuid().ToString() + "',208,'DK','Dánsko')," +
            "('" + Guid.NewGuid().ToString() + "',212,'DM','Dominika')," +
            "('" + Guid.NewGuid().ToString() + "',214,'DO','Dominikánská republika')," +
            "('" + Guid.NewGuid().ToString() + "',218,'EC','Ekvádor')," +
            "('" + Guid.NewGuid().ToString() + "',222,'SV','Salvador')," +
            "('" + Guid.NewGuid().ToString() + "',226,'GQ','Rovníková Guinea')," +
            "('" + Guid.NewGuid().ToString() + "',231,'ET','Etiopie')," +
            "('" + Guid.NewGuid().ToString() + "',232,'ER','Eritrea')," +
            "('" + Guid.NewGuid().ToString() + "',233,'EE','Estonsko')," +
            "('" + Guid.NewGuid().ToString() + "',234,'FO','Faerské ostrovy')," +
            "('" + Guid.NewGuid().ToString() + "',238,'FK','Falklandské ostrovy (Malvíny)')," +
            "('" + Guid.NewGuid().ToString() + "',239,'GS','Jižní Georgie a Jižní Sandwichovy ostrovy')," +
            "('" + Guid.NewGuid().ToString() + "',242,'FJ','Fidži')," +
            "('" + Guid.NewGuid().ToString() + "',246,'FI','Finsko')," +
            "('" + Guid.NewGuid().ToString() + "',248,'AX','Alandské ostrovy')," +
            "('" + Guid.NewGuid().ToString() + "',250,'FR','Francie')," +
            "('" + Guid.NewGuid().ToString() + "',254,'GF','Francouzská Guyana')," +
            "('" + Guid.NewGuid().ToString() + "',258,'PF','Francouzská Polynésie')," +
            "('" + Guid.NewGuid().ToString() + "',260,'TF','Francouzská jižní území')," +
            "('" + Guid.NewGuid().ToString() + "',262,'DJ','Džibutsko')," +
            "('" + Guid.NewGuid().ToString() + "',266,'GA','Gabon')," +
            "('" + Guid.NewGuid().ToString() + "',268,'GE','Gruzie')," +
            "('" + Guid.NewGuid().ToString() + "',270,'GM','Gambie')," +
            "('" + Guid.NewGuid().ToString() + "',275,'PS','Stát Palestina')," +
            "('" + Guid.NewGuid().ToString() + "',276,'DE','Německo')," +
            "('" + Guid.NewGuid().ToString() + "',288,'GH','Ghana')," +
            "('" + Guid.NewGuid().ToString() + "',292,'GI','Gibraltar')," +
            "('" + Guid.NewGuid().ToString() + "',296,'KI','Kiribati')," +
            "('" + Guid.NewGuid().ToString() + "',300,'GR','Řecko')," +
            "('" + Guid.NewGuid().ToString() + "',304,'GL','Grónsko')," +
            "('" + Guid.NewGuid().ToString() + "',308,'GD','Grenada')," +
            "('" + Guid.NewGuid().ToString() + "',312,'GP','Guadeloupe')," +
            "('" + Guid.NewGuid().ToString() + "',316,'GU','Guam')," +
            "('" + Guid.NewGuid().ToString() + "',320,'GT','Guatemala')," +
            "('" + Guid.NewGuid().ToString() + "',324,'GN','Guinea')," +
            "('" + Guid.NewGuid().ToString() + "',328,'GY','Guyana')," +
            "('" + Guid.NewGuid().ToString() + "',332,'HT','Haiti')," +
            "('" + Guid.NewGuid().ToString() + "',334,'HM','Heardův ostrov a McDonaldovy ostrovy')," +
            "('" + Guid.NewGuid().ToString() + "',336,'VA','Svatý stolec (Vatikánský městský stát)')," +
            "('" + Guid.NewGuid().ToString() + "',340,'HN','Honduras')," +
            "('" + Guid.NewGuid().ToString() + "',344,'HK','Hongkong')," +
            "('" + Guid.NewGuid().ToString() + "',348,'HU','Maďarsko')," +
            "('" + Guid.NewGuid().ToString() + "',352,'IS','Island')," +
            "('" + Guid.NewGuid().ToString() + "',356,'IN','Indie')," +
            "('" + Guid.NewGuid().ToString() + "',360,'ID','Indonésie')," +
            "('" + Guid.NewGuid().ToString() + "',364,'IR','Írán (islámská republika)')," +
            "('" + Guid.NewGuid().ToString() + "',368,'IQ','Irák')," +
            "('" + Guid.NewGuid().ToString() + "',372,'IE','Irsko')," +
            "('" + Guid.NewGuid().ToString() + "',376,'IL','Izrael')," +
            "('" + Guid.NewGuid().ToString() + "',380,'IT','Itálie')," +
            "('" + Guid.NewGuid().ToString() + "',384,'CI','Pobřeží Slonoviny')," +
            "('" + Guid.NewGuid().ToString() + "',388,'JM','Jamajka')," +
            "('" + Guid.NewGuid().ToString() + "',392,'JP','Japonsko')," +
            "('" + Guid.NewGuid().ToString() + "',398,'KZ','Kazachstán')," +
            "('" + Guid.NewGuid().ToString() + "',400,'JO','Jordánsko')," +
            "('" + Guid.NewGuid().ToString() + "',404,'KE','Keňa')," +
            "('" + Guid.NewGuid().ToString() + "',408,'KP','Korea, lidově demokratická republika')," +
            "('" + Guid.NewGuid().ToString() + "',410,'KR','Korejská republika')," +
            "('" + Guid.NewGuid().ToString() + "',414,'KW','Kuvajt')," +
            "('" + Guid.NewGuid().ToString() + "',417,'KG','Kyrgyzstán')," +
            "('" + Guid.NewGuid().ToString() + "',418,'LA','Laoská lidově demokratická republika')," +
            "('" + Guid.NewGuid().ToString() + "',422,'LB','Libanon')," +
            "('" + Guid.NewGuid().ToString() + "',426,'LS','Lesotho')," +
            "('" + Guid.NewGuid().ToString() + "',428,'LV','Lotyšsko')," +
            "('" + Guid.NewGuid().ToString() + "',430,'LR','Libérie')," +
            "('" + Guid.NewGuid().ToString() + "',434,'LY','Libye')," +
            "('" + Guid.NewGuid().ToString() + "',438,'LI','Lichtenštejnsko')," +
            "('" + Guid.NewGuid().ToString() + "',440,'LT','Litva')," +
            "('" + Guid.NewGuid().ToString() + "',442,'LU','Lucembursko')," +
            "('" + Guid.NewGuid().ToString() + "',446,'MO','Macao')," +
            "('" + Guid.NewGuid().ToString() + "',450,'MG','Madagaskar')," +
            "('" + Guid.NewGuid().ToString() + "',454,'MW','Malawi')," +
            "('" + Guid.NewGuid().ToString() + "',458,'MY','Malajsie')," +
            "('" + Guid.NewGuid().ToString() + "',462,'MV','Maledivy')," +
            "('" + Guid.NewGuid().ToString() + "',466,'ML','Mali')," +
            "('" + Guid.NewGuid().ToString() + "',470,'MT','Malta')," +
            "('" + Guid.NewGuid().ToString() + "',474,'MQ','Martinik')," +
            "('" + Guid.NewGuid().ToString() + "',478,'MR','Mauritánie')," +
            "('" + Guid.NewGuid().ToString() + "',480,'MU','Mauricius')," +
            "('" + Guid.NewGuid().ToString() + "',484,'MX','Mexiko')," +
            "('" + Guid.NewGuid().ToString() + "',492,'MC','Monako')," +
            "('" + Guid.NewGuid().ToString() + "',496,'MN','Mongolsko')," +
            "('" + Guid.NewGuid().ToString() + "',498,'MD','Moldavsko')," +
            "('" + Guid.NewGuid().ToString() + "',499,'ME','Černá Hora')," +
            "('" + Guid.NewGuid().ToString() + "',500,'MS','Montserrat')," +
            "('" + Guid.NewGuid().ToString() + "',504,'MA','Maroko')," +
            "('" + Guid.NewGuid().ToString() + "',508,'MZ','Mosambik')," +
            "('" + Guid.NewGuid().ToString() + "',512,'OM','Omán')," +
            "('" + Guid.NewGuid().ToString() + "',516,'NA','Namibie')," +
            "('" + Guid.NewGuid().ToString() + "',520,'NR','Nauru')," +
            "('" + Guid.NewGuid().ToString() + "',524,'NP','Nepál')," +
            "('" + Guid.NewGuid().ToString() + "',528,'NL','Nizozemsko')," +
            "('" + Guid.NewGuid().ToString() + "',531,'CW','Curaçao')," +
            "('" + Guid.NewGuid().ToString() + "',533,'AW','Aruba')," +
            "('" + Guid.NewGuid().ToString() + "',534,'SX','Svatý Martin (nizozemská část)')," +
            "('" + Guid.NewGuid().ToString() + "',535,'BQ','Bonaire, Svatý Eustach a Saba')," +
            "('" + Guid.NewGuid().ToString() + "',540,'NC','Nová Kaledonie')," +
            "('" + Guid.NewGuid().ToString() + "',548,'VU','Vanuatu')," +
            "('" + Guid.NewGuid().ToString() + "',554,'NZ','Nový Zéland')," +
            "('" + Guid.NewGuid().ToString() + "',558,'NI','Nikaragua')," +
            "('" + Guid.NewGuid().ToString() + "',562,'NE','Niger')," +
            "('" + Guid.NewGuid().ToString() + "',566,'NG','Nigérie')," +
            "('" + Guid.NewGuid().ToString() + "',570,'NU','Niue')," +
            "('" + Guid.NewGuid().ToString() + "',574,'NF','Ostrov Norfolk')," +
            "('" + Guid.NewGuid().ToString() + "',578,'NO','Norsko')," +
            "('" + Guid.NewGuid().ToString() + "',580,'MP','Ostrovy Severní Mariany')," +
            "('" + Guid.NewGuid().ToString() + "',581,'UM','Menší odlehlé ostrovy USA')," +
            "('" + Guid.NewGuid().ToString() + "',583,'FM','Mikronésie, federativní státy')," +
            "('" + Guid.NewGuid().ToString() + "',584,'MH','Marshallovy ostrovy')," +
            "('" + Guid.NewGuid().ToString() + "',585,'PW','Palau')," +
            "('" + Guid.NewGuid().ToString() + "',586,'PK','Pákistán')," +
            "('" + Guid.NewGuid().ToString() + "',591,'PA','Panama')," +
            "('" + Guid.NewGuid().ToString() + "',598,'PG','Papua Nová Guinea')," +
            "('" + Guid.NewGuid().ToString() + "',600,'PY','Paraguay')," +
            "('" + Guid.NewGuid().ToString() + "',604,'PE','Peru')," +
            "('" + Guid.NewGuid().ToString() + "',608,'PH','Filipíny')," +
            "('" + Guid.NewGuid().ToString() + "',612,'PN','Pitcairn')," +
            "('" + Guid.NewGuid().ToString() + "',616,'PL','Polsko')," +
            "('" + Guid.NewGuid().ToString() + "',620,'PT','Portugalsko')," +
            "('" + Guid.NewGuid().ToString() + "',624,'GW','Guinea-Bissau')," +
            "('" + Guid.NewGuid().ToString() + "',626,'TL','Východní Timor')," +
            "('" + Guid.NewGuid().ToString() + "',630,'PR','Portoriko')," +
            "('" + Guid.NewGuid().ToString() + "',634,'QA','Katar')," +
            "('" + Guid.NewGuid().ToString() + "',638,'RE','Réunion')," +
            "('" + Guid.NewGuid().ToString() + "',642,'RO','Rumunsko')," +
            "('" + Guid.NewGuid().ToString() + "',643,'RU','Ruská federace')," +
            "('" + Guid.NewGuid().ToString() + "',646,'RW','Rwanda')," +
            "('" + Guid.NewGuid().ToString() + "',652,'BL','Saint Barthélemy')," +
            "('" + Guid.NewGuid().ToString() + "',654,'SH','Svatá Helena, Ascension a Tristan da Cunha')," +
            "('" + Guid.NewGuid().ToString() + "',659,'KN','Svatý Kryštof a Nevis')," +
            "('" + Guid.NewGuid().ToString() + "',660,'AI','Anguilla')," +
            "('" + Guid.NewGuid().ToString() + "',662,'LC','Svatá Lucie')," +
            "('" + Guid.NewGuid().ToString() + "',663,'MF','Svatý Martin (francouzská část)')," +
            "('" + Guid.NewGuid().ToString() + "',666,'PM','Saint Pierre a Miquelon')," +
            "('" + Guid.NewGuid().ToString() + "',670,'VC','Svatý Vincenc a Grenadiny')," +
            "('" + Guid.NewGuid().ToString() + "',674,'SM','San Marino')," +
            "('" + Guid.NewGuid().ToString() + "',678,'ST','Svatý Tomáš a Princův ostrov')," +
            "('" + Guid.NewGuid().ToString() + "',682,'SA','Saúdská Arábie')," +
            "('" + Guid.NewGuid().ToString() + "',686,'SN','Senegal')," +
            "('" + Guid.NewGuid().ToString() + "',688,'RS','Srbsko')," +
            "('" + Guid.NewGuid().ToString() + "',690,'SC','Seychely')," +
            "('" + Guid.NewGuid().ToString() + "',694,'SL','Sierra Leone')," +
            "('" + Guid.NewGuid().ToString() + "',702,'SG','Singapur')," +
            "('" + Guid.NewGuid().ToString() + "',703,'SK','Slovenská republika')," +
            "('" + Guid.NewGuid().ToString() + "',704,'VN','Vietnam')," +
            "('" + Guid.NewGuid().ToString() + "',705,'SI','Slovinsko')," +
            "('" + Guid.NewGuid().ToString() + "',706,'SO','Somálsko')," +
            "('" + Guid.NewGuid().ToString() + "',710,'ZA','Jižní Afrika')," +
            "('" + Guid.NewGuid().ToString() + "',716,'ZW','Zimbabwe')," +
            "('" + Guid.NewGuid().ToString() + "',724,'ES','Španělsko')," +
            "('" + Guid.NewGuid().ToString() + "',728,'SS','Jižní Súdán')," +
            "('" + Guid.NewGuid().ToString() + "',729,'SD','Súdán')," +
            "('" + Guid.NewGuid().ToString() + "',732,'EH','Západní Sahara')," +
            "('" + Guid.NewGuid().ToString() + "',740,'SR','Surinam')," +
            "('" + Guid.NewGuid().ToString() + "',744,'SJ','Svalbard a Jan Mayen')," +
            "('" + Guid.NewGuid().ToString() + "',748,'SZ','Svazijsko')," +
            "('" + Guid.NewGuid().ToString() + "',752,'SE','Švédsko')," +
            "('" + Guid.NewGuid().ToString() + "',756,'CH','Švýcarsko')," +
            "('" + Guid.NewGuid().ToString() + "',760,'SY','Syrská arabská republika')," +
            "('" + Guid.NewGuid().ToString() + "',762,'TJ','Tádžikistán')," +
            "('" + Guid.NewGuid().ToString() + "',764,'TH','Thajsko')," +
            "('" + Guid.NewGuid().ToString() + "',768,'TG','Togo')," +
            "('" + Guid.NewGuid().ToString() + "',772,'TK','Tokelau')," +
            "('" + Guid.NewGuid().ToString() + "',776,'TO','Tonga')," +
            "('" + Guid.NewGuid().ToString() + "',780,'TT','Trinidad a Tobago')," +
            "('" + Guid.NewGuid().ToString() + "',784,'AE','Spojené arabské emiráty')," +
            "('" + Guid.NewGuid().ToString() + "',788,'TN','Tunisko')," +
            "('" + Guid.NewGuid().ToString() + "',792,'TR','Turecko')," +
            "('" + Guid.NewGuid().ToString() + "',795,'TM','Turkmenistán')," +
            "('" + Guid.NewGuid().ToString() + "',796,'TC','Ostrovy Turks a Caicos')," +
            "('" + Guid.NewGuid().ToString() + "',798,'TV','Tuvalu')," +
            "('" + Guid.NewGuid().ToString() + "',800,'UG','Uganda')," +
            "('" + Guid.NewGuid().ToString() + "',804,'UA','Ukrajina')," +
            "('" + Guid.NewGuid().ToString() + "',807,'MK','Makedonie, bývalá jugoslávská republika')," +
            "('" + Guid.NewGuid().ToString() + "',818,'EG','Egypt')," +
            "('" + Guid.NewGuid().ToString() + "',826,'GB','Spojené království')," +
            "('" + Guid.NewGuid().ToString() + "',831,'GG','Guernsey')," +
            "('" + Guid.NewGuid().ToString() + "',832,'JE','Jersey')," +
            "('" + Guid.NewGuid().ToString() + "',833,'IM','Ostrov Man')," +
            "('" + Guid.NewGuid().ToString() + "',834,'TZ','Tanzanská sjednocená republika')," +
            "('" + Guid.NewGuid().ToString() + "',840,'US','Spojené státy')," +
            "('" + Guid.NewGuid().ToString() + "',850,'VI','Americké Panenské ostrovy')," +
            "('" + Guid.NewGuid().ToString() + "',854,'BF','Burkina Faso')," +
            "('" + Guid.NewGuid().ToString() + "',858,'UY','Uruguay')," +
            "('" + Guid.NewGuid().ToString() + "',860,'UZ','Uzbekistán')," +
            "('" + Guid.NewGuid().ToString() + "',862,'VE','Venezuela')," +
            "('" + Guid.NewGuid().ToString() + "',876,'WF','Wallis a Futuna')," +
            "('" + Guid.NewGuid().ToString() + "',882,'WS','Samoa')," +
            "('" + Guid.NewGuid().ToString() + "',887,'YE','Jemen')," +
            "('" + Guid.NewGuid().ToString() + "',894,'ZM','Zambie');";

        /// <summary>
        /// Adds the country rows as part of repository setup. The statement is a plain INSERT with
        /// no existence check, so each call tries to add every country again. It reuses the Id
        /// strings generated for the current process rather than new ones. Code that initializes
        /// the same store more than once will therefore send duplicate rows, with identical Ids, to
        /// the database.
        /// </summary>
        public override void Initialize()
        {
            // Base setup runs before the insert. The next line needs a Country table with the four
            // listed columns, reachable through Connection, at the moment it runs. Swapping these
            // two lines would run the insert before any base preparation.
            base.Initialize();
            // Sends the whole multi-row statement in one execution, so every country travels in a
            // single SQL command rather than one command per row. The static field is read at call
            // time. If anything assigns a new value to CountryInsertStatement before Initialize,
            // that value is what gets executed.
            Connection.Execute(CountryInsertStatement);
        }
    }
}
