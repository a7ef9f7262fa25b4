/*
 * Seeds the global database's Country table from a static multi-row INSERT statement, with one row
 * per country or territory: a generated Guid Id, a numeric code, a two-letter code and a Czech
 * name. Initialize runs the inherited repository initialization and then executes that statement.
 * Both steps are handed to the connection as a single transaction callback, so the seed data goes
 * in together with the base setup. The class adds no query methods of its own; its only behaviour
 * beyond the base class is filling the table.
 */
using System;
using ralsaLio.Database;
using ralsaLio.Models.GlobalDatabase.Tables;

namespace ralsaLio.Repositories.GlobalDatabase
{
    /// <summary>
    /// A Country repository on the global database whose own contribution is the seed data. It
    /// overrides Initialize so that the table is populated straight after the base initialization.
    /// </summary>
    public class CountryRepository : GlobalDatabaseRepositoryBase<Country>
    {
        /// <summary>
        /// A single INSERT with many value tuples. The column list Id, NumericCode, Code, Name
        /// fixes the order of every tuple, so a new row must give its values in that order. Each
        /// Guid.NewGuid() is evaluated once, while the class's static fields are initialized, and
        /// formats as a 36-character hyphenated string inside quotes. The rows therefore get
        /// distinct Ids that stay fixed for the life of the process. Numeric codes are unquoted
        /// integers, while Id, Code and Name are quoted text. Rows are ordered by ascending numeric
        /// code, not by name; for example, 203 'CZ' sits between 196 'CY' and 204 'BJ'.
        /// </summary>
        public static string CountryInsertStatement =
            "INSERT INTO Country (Id, NumericCode, Code, Name) VALUES" +
            $"('{Guid.NewGuid()}',4,'AF','Afghánistán'),"+
            $"('{Guid.NewGuid()}',8,'AL','Albánie'),"+
            $"('{Guid.NewGuid()}',10,'AQ','Antarktida'),"+
            $"('{Guid.NewGuid()}',12,'DZ','Alžírsko'),"+
            $"('{Guid.NewGuid()}',16,'AS','Americká Samoa'),"+
            $"('{Guid.NewGuid()}',20,'AD','Andorra'),"+
            $"('{Guid.NewGuid()}',24,'AO','Angola'),"+
            $"('{Guid.NewGuid()}',28,'AG','Antigua a Barbuda'),"+
            $"('{Guid.NewGuid()}',31,'AZ','Ázerbájdžán'),"+
            $"('{Guid.NewGuid()}',32,'AR','Argentina'),"+
            $"('{Guid.NewGuid()}',36,'AU','Austrálie'),"+
            $"('{Guid.NewGuid()}',40,'AT','Rakousko'),"+
            $"('{Guid.NewGuid()}',44,'BS','Bahamy'),"+
            $"('{Guid.NewGuid()}',48,'BH','Bahrajn'),"+
            $"('{Guid.NewGuid()}',50,'BD','Bangladéš'),"+
            $"('{Guid.NewGuid()}',51,'AM','Arménie'),"+
            $"('{Guid.NewGuid()}',52,'BB','Barbados'),"+
            $"('{Guid.NewGuid()}',56,'BE','Belgie'),"+
            $"('{Guid.NewGuid()}',60,'BM','Bermudy'),"+
            $"('{Guid.NewGuid()}',64,'BT','Bhútán'),"+
            $"('{Guid.NewGuid()}',68,'BO','Bolívie'),"+
            $"('{Guid.NewGuid()}',70,'BA','Bosna a Hercegovina'),"+
            $"('{Guid.NewGuid()}',72,'BW','Botswana'),"+
            $"('{Guid.NewGuid()}',74,'BV','Bouvetův ostrov'),"+
            $"('{Guid.NewGuid()}',76,'BR','Brazílie'),"+
            $"('{Guid.NewGuid()}',84,'BZ','Belize'),"+
            $"('{Guid.NewGuid()}',86,'IO','Britské indickooceánské území'),"+
            $"('{Guid.NewGuid()}',90,'SB','Šalomounovy ostrovy'),"+
            $"('{Guid.NewGuid()}',92,'VG','Britské Panenské ostrovy'),"+
            $"('{Guid.NewGuid()}',96,'BN','Brunej Darussalam'),"+
            $"('{Guid.NewGuid()}',100,'BG','Bulharsko'),"+
            $"('{Guid.NewGuid()}',104,'MM','Myanmar'),"+
            $"('{Guid.NewGuid()}',108,'BI','Burundi'),"+
            $"('{Guid.NewGuid()}',112,'BY','Bělorusko'),"+
            $"('{Guid.NewGuid()}',116,'KH','Kambodža'),"+
            $"('{Guid.NewGuid()}',120,'CM','Kamerun'),"+
            $"('{Guid.NewGuid()}',124,'CA','Kanada'),"+
            $"('{Guid.NewGuid()}',132,'CV','Kapverdy'),"+
            $"('{Guid.NewGuid()}',136,'KY','Kajmanské ostrovy'),"+
            $"('{Guid.NewGuid()}',140,'CF','Středoafrická republika'),"+
            $"('{Guid.NewGuid()}',144,'LK','Srí Lanka'),"+
            $"('{Guid.NewGuid()}',148,'TD','Čad'),"+
            $"('{Guid.NewGuid()}',152,'CL','Chile'),"+
            $"('{Guid.NewGuid()}',156,'CN','Čína'),"+
            $"('{Guid.NewGuid()}',158,'TW','Tchaj-wan (čínská provincie)'),"+
            $"('{Guid.NewGuid()}',162,'CX','Vánoční ostrov'),"+
            $"('{Guid.NewGuid()}',166,'CC','Kokosové (Keelingovy) ostrovy'),"+
            $"('{Guid.NewGuid()}',170,'CO','Kolumbie'),"+
            $"('{Guid.NewGuid()}',174,'KM','Komory'),"+
            $"('{Guid.NewGuid()}',175,'YT','Mayotte'),"+
            $"('{Guid.NewGuid()}',178,'CG','Kongo, republika'),"+
            $"('{Guid.NewGuid()}',180,'CD','Kongo, demokratická republika'),"+
            $"('{Guid.NewGuid()}',184,'CK','Cookovy ostrovy'),"+
            $"('{Guid.NewGuid()}',188,'CR','Kostarika'),"+
            $"('{Guid.NewGuid()}',191,'HR','Chorvatsko'),"+
            $"('{Guid.NewGuid()}',192,'CU','Kuba'),"+
            $"('{Guid.NewGuid()}',196,'CY','Kypr'),"+
            $"('{Guid.NewGuid()}',203,'CZ','Česká republika'),"+
            $"('{Guid.NewGuid()}',204,'BJ','Benin'),"+
            $"('{Guid.NewGuid()}',208,'DK','Dánsko'),"+
            $"('{Guid.NewGuid()}',212,'DM','Dominika'),"+
            $"('{Guid.NewGuid()}',214,'DO','Dominikánská republika'),"+
            $"('{Guid.NewGuid()}',218,'EC','Ekvádor'),"+
            $"('{Guid.NewGuid()}',222,'SV','Salvador'),"+
            $"('{Guid.NewGuid()}',226,'GQ','Rovníková Guinea'),"+
            $"('{Guid.NewGuid()}',231,'ET','Etiopie'),"+
            $"('{Guid.NewGuid()}',232,'ER','Eritrea'),"+
            $"('{Guid.NewGuid()}',233,'EE','Estonsko'),"+
            $"('{Guid.NewGuid()}',234,'FO','Faerské ostrovy'),"+
            $"('{Guid.NewGuid()}',238,'FK','Falklandské ostrovy (Malvíny)'),"+
            $"('{Guid.NewGuid()}',239,'GS','Jižní Georgie a Jižní Sandwichovy ostrovy'),"+
            $"('{Guid.NewGuid()}',242,'FJ','Fidži'),"+
            $"('{Guid.NewGuid()}',246,'FI','Finsko'),"+
            $"('{Guid.NewGuid()}',248,'AX','Alandské ostrovy'),"+
            $"('{Guid.NewGuid()}',250,'FR','Francie'),"+
            $"('{Guid.NewGuid()}',254,'GF','Francouzská Guyana'),"+
            $"('{Guid.NewGuid()}',258,'PF','Francouzská Polynésie'),"+
            $"('{Guid.NewGuid()}',260,'TF','Francouzská jižní území'),"+
            $"('{Guid.NewGuid()}',262,'DJ','Džibutsko'),"+
            $"('{Guid.NewGuid()}',266,'GA','Gabon'),"+
            $"('{Guid.NewGuid()}',268,'GE','Gruzie'),"+
            $"('{Guid.NewGuid()}',270,'GM','Gambie'),"+
            $"('{Guid.NewGuid()}',275,'PS','Stát Palestina'),"+
            $"('{Guid.NewGuid()}',276,'DE','Německo'),"+
            $"('{Guid.NewGuid()}',288,'GH','Ghana'),"+
            $"('{Guid.NewGuid()}',292,'GI','Gibraltar'),"+
            $"('{Guid.NewGuid()}',296,'KI','Kiribati'),"+
            $"('{Guid.NewGuid()}',300,'GR','Řecko'),"+
            $"('{Guid.NewGuid()}',304,'GL','Grónsko'),"+
            $"('{Guid.NewGuid()}',308,'GD','Grenada'),"+
            $"('{Guid.NewGuid()}',312,'GP','Guadeloupe'),"+
            $"('{Guid.NewGuid()}',316,'GU','Guam'),"+
            $"('{Guid.NewGuid()}',320,'GT','Guatemala'),"+
            $"('{Guid.NewGuid()}',324,'GN','Guinea'),"+
            $"('{Guid.NewGuid()}',328,'GY','Guyana'),"+
            $"('{Guid.NewGuid()}',332,'HT','Haiti'),"+
            $"('{Guid.NewGuid()}',334,'HM','Heardův ostrov a McDonaldovy ostrovy'),"+
            $"('{Guid.NewGuid()}',336,'VA','Svatý stolec (Vatikánský městský stát)'),"+
            $"('{Guid.NewGuid()}',340,'HN','Honduras'),"+
            $"('{Guid.NewGuid()}',344,'HK','Hongkong'),"+
            $"('{Guid.NewGuid()}',348,'HU','Maďarsko'),"+
            $"('{Guid.NewGuid()}',352,'IS','Island'),"+
            $"('{Guid.NewGuid()}',356,'IN','Indie'),"+
            $"('{Guid.NewGuid()}',360,'ID','Indonésie'),"+
            $"('{Guid.NewGuid()}',364,'IR','Írán (islámská republika)'),"+
            $"('{Guid.NewGuid()}',368,'IQ','Irák'),"+
            $"('{Guid.NewGuid()}',372,'IE','Irsko'),"+
            $"('{Guid.NewGuid()}',376,'IL','Izrael'),"+
            $"('{Guid.NewGuid()}',380,'IT','Itálie'),"+
            $"('{Guid.NewGuid()}',384,'CI','Pobřeží Slonoviny'),"+
            $"('{Guid.NewGuid()}',388,'JM','Jamajka'),"+
            $"('{Guid.NewGuid()}',392,'JP','Japonsko'),"+
            $"('{Guid.NewGuid()}',398,'KZ','Kazachstán'),"+
            $"('{Guid.NewGuid()}',400,'JO','Jordánsko'),"+
            $"('{Guid.NewGuid()}',404,'KE','Keňa'),"+
            $"('{Guid.NewGuid()}',408,'KP','Korea, lidově demokratická republika'),"+
            $"('{Guid.NewGuid()}',410,'KR','Korejská republika'),"+
            $"('{Guid.NewGuid()}',414,'KW','Kuvajt'),"+
            $"('{Guid.NewGuid()}',417,'KG','Kyrgyzstán'),"+
            $"('{Guid.NewGuid()}',418,'LA','Laoská lidově demokratická republika'),"+
            $"('{Guid.NewGuid()}',422,'LB','Libanon'),"+
            $"('{Guid.NewGuid()}',426,'LS','Lesotho'),"+
            $"('{Guid.NewGuid()}',428,'LV','Lotyšsko'),"+
            $"('{Guid.NewGuid()}',430,'LR','Libérie'),"+
            $"('{Guid.NewGuid()}',434,'LY','Libye'),"+
            $"('{Guid.NewGuid()}',438,'LI','Lichtenštejnsko'),"+
            $"('{Guid.NewGuid()}',440,'LT','Litva'),"+
            $"('{Guid.NewGuid()}',442,'LU','Lucembursko'),"+
            $"('{Guid.NewGuid()}',446,'MO','Macao'),"+
            $"('{Guid.NewGuid()}',450,'MG','Madagaskar'),"+
            $"('{Guid.NewGuid()}',454,'MW','Malawi'),"+
            $"('{Guid.NewGuid()}',458,'MY','Malajsie'),"+
            $"('{Guid.NewGuid()}',462,'MV','Maledivy'),"+
            $"('{Guid.NewGuid()}',466,'ML','Mali'),"+
            $"('{Guid.NewGuid()}',470,'MT','Malta'),"+
            $"('{Guid.NewGuid()}',474,'MQ','Martinik'),"+
            $"('{Guid.NewGuid()}',478,'MR','Mauritánie'),"+
            $"('{Guid.NewGuid()}',480,'MU','Mauricius'),"+
            $"('{Guid.NewGuid()}',484,'MX','Mexiko'),"+
            $"('{Guid.NewGuid()}',492,'MC','Monako'),"+
            $"('{Guid.NewGuid()}',496,'MN','Mongolsko'),"+
            $"('{Guid.NewGuid()}',498,'MD','Moldavsko'),"+
            $"('{Guid.NewGuid()}',499,'ME','Černá Hora'),"+
            $"('{Guid.NewGuid()}',500,'MS','Montserrat'),"+
            $"('{Guid.NewGuid()}',504,'MA','Maroko'),"+
            $"('{Guid.NewGuid()}',508,'MZ','Mosambik'),"+
            $"('{Guid.NewGuid()}',512,'OM','Omán'),"+
            $"('{Guid.NewGuid()}',516,'NA','Namibie'),"+
            $"('{Guid.NewGuid()}',520,'NR','Nauru'),"+
            $"('{Guid.NewGuid()}',524,'NP','Nepál'),"+
            $"('{Guid.NewGuid()}',528,'NL','Nizozemsko'),"+
            $"('{Guid.NewGuid()}',531,'CW','Curaçao'),"+
            $"('{Guid.NewGuid()}',533,'AW','Aruba'),"+
            $"('{Guid.NewGuid()}',534,'SX','Svatý Martin (nizozemská část)'),"+
            $"('{Guid.NewGuid()}',535,'BQ','Bonaire, Svatý Eustach a Saba'),"+
            $"('{Guid.NewGuid()}',540,'NC','Nová Kaledonie'),"+
            $"('{Guid.NewGuid()}',548,'VU','Vanuatu'),"+
            $"('{Guid.NewGuid()}',554,'NZ','Nový Zéland'),"+
            $"('{Guid.NewGuid()}',558,'NI','Nikaragua'),"+
            $"('{Guid.NewGuid()}',562,'NE','Niger'),"+
            $"('{Guid.NewGuid()}',566,'NG','Nigérie'),"+
            $"('{Guid.NewGuid()}',570,'NU','Niue'),"+
            $"('{Guid.NewGuid()}',574,'NF','Ostrov Norfolk'),"+
            $"('{Guid.NewGuid()}',578,'NO','Norsko'),"+
            $"('{Guid.NewGuid()}',580,'MP','Ostrovy Severní Mariany'),"+
            $"('{Guid.NewGuid()}',581,'UM','Menší odlehlé ostrovy USA'),"+
            $"('{Guid.NewGuid()}',583,'FM','Mikronésie, federativní státy'),"+
            $"('{Guid.NewGuid()}',584,'MH','Marshallovy ostrovy'),"+
            $"('{Guid.NewGuid()}',585,'PW','Palau'),"+
            $"('{Guid.NewGuid()}',586,'PK','Pákistán'),"+
            $"('{Guid.NewGuid()}',591,'PA','Panama'),"+
            $"('{Guid.NewGuid()}',598,'PG','Papua Nová Guinea'),"+
            $"('{Guid.NewGuid()}',600,'PY','Paraguay'),"+
            $"('{Guid.NewGuid()}',604,'PE','Peru'),"+
            $"('{Guid.NewGuid()}',608,'PH','Filipíny'),"+
            $"('{Guid.NewGuid()}',612,'PN','Pitcairn'),"+
            $"('{Guid.NewGuid()}',616,'PL','Polsko'),"+
            $"('{Guid.NewGuid()}',620,'PT','Portugalsko'),"+
            $"('{Guid.NewGuid()}',624,'GW','Guinea-Bissau'),"+
            $"('{Guid.NewGuid()}',626,'TL','Východní Timor'),"+
            $"('{Guid.NewGuid()}',630,'PR','Portoriko'),"+
            $"('{Guid.NewGuid()}',634,'QA','Katar'),"+
            $"('{Guid.NewGuid()}',638,'RE','Réunion'),"+
            $"('{Guid.NewGuid()}',642,'RO','Rumunsko'),"+
            $"('{Guid.NewGuid()}',643,'RU','Ruská federace'),"+
            $"('{Guid.NewGuid()}',646,'RW','Rwanda'),"+
            $"('{Guid.NewGuid()}',652,'BL','Saint Barthélemy'),"+
            $"('{Guid.NewGuid()}',654,'SH','Svatá Helena, Ascension a Tristan da Cunha'),"+
            $"('{Guid.NewGuid()}',659,'KN','Svatý Kryštof a Nevis'),"+
            $"('{Guid.NewGuid()}',660,'AI','Anguilla'),"+
            $"('{Guid.NewGuid()}',662,'LC','Svatá Lucie'),"+
            $"('{Guid.NewGuid()}',663,'MF','Svatý Martin (francouzská část)'),"+
            $"('{Guid.NewGuid()}',666,'PM','Saint Pierre a Miquelon'),"+
            $"('{Guid.NewGuid()}',670,'VC','Svatý Vincenc a Grenadiny'),"+
            $"('{Guid.NewGuid()}',674,'SM','San Marino'),"+
            $"('{Guid.NewGuid()}',678,'ST','Svatý Tomáš a Princův ostrov'),"+
            $"('{Guid.NewGuid()}',682,'SA','Saúdská Arábie'),"+
            $"('{Guid.NewGuid()}',686,'SN','Senegal'),"+
            $"('{Guid.NewGuid()}',688,'RS','Srbsko'),"+
            $"('{Guid.NewGuid()}',690,'SC','Seychely'),"+
            $"('{Guid.NewGuid()}',694,'SL','Sierra Leone'),"+
            $"('{Guid.NewGuid()}',702,'SG','Singapur'),"+
            $"('{Guid.NewGuid()}',703,'SK','Slovenská republika'),"+
            $"('{Guid.NewGuid()}',704,'VN','Vietnam'),"+
            $"('{Guid.NewGuid()}',705,'SI','Slovinsko'),"+
            $"('{Guid.NewGuid()}',706,'SO','Somálsko'),"+
            $"('{Guid.NewGuid()}',710,'ZA','Jižní Afrika'),"+
            $"('{Guid.NewGuid()}',716,'ZW','Zimbabwe'),"+
            $"('{Guid.NewGuid()}',724,'ES','Španělsko'),"+
            $"('{Guid.NewGuid()}',728,'SS','Jižní Súdán'),"+
            $"('{Guid.NewGuid()}',729,'SD','Súdán'),"+
            $"('{Guid.NewGuid()}',732,'EH','Západní Sahara'),"+
            $"('{Guid.NewGuid()}',740,'SR','Surinam'),"+
            $"('{Guid.NewGuid()}',744,'SJ','Svalbard a Jan Mayen'),"+
            $"('{Guid.NewGuid()}',748,'SZ','Svazijsko'),"+
            $"('{Guid.NewGuid()}',752,'SE','Švédsko'),"+
            $"('{Guid.NewGuid()}',756,'CH','Švýcarsko'),"+
            $"('{Guid.NewGuid()}',760,'SY','Syrská arabská republika'),"+
            $"('{Guid.NewGuid()}',762,'TJ','Tádžikistán'),"+
            $"('{Guid.NewGuid()}',764,'TH','Thajsko'),"+
            $"('{Guid.NewGuid()}',768,'TG','Togo'),"+
            $"('{Guid.NewGuid()}',772,'TK','Tokelau'),"+
            $"('{Guid.NewGuid()}',776,'TO','Tonga'),"+
            $"('{Guid.NewGuid()}',780,'TT','Trinidad a Tobago'),"+
            $"('{Guid.NewGuid()}',784,'AE','Spojené arabské emiráty'),"+
            $"('{Guid.NewGuid()}',788,'TN','Tunisko'),"+
            $"('{Guid.NewGuid()}',792,'TR','Turecko'),"+
            $"('{Guid.NewGuid()}',795,'TM','Turkmenistán'),"+
            $"('{Guid.NewGuid()}',796,'TC','Ostrovy Turks a Caicos'),"+
            $"('{Guid.NewGuid()}',798,'TV','Tuvalu'),"+
            $"('{Guid.NewGuid()}',800,'UG','Uganda'),"+
            $"('{Guid.NewGuid()}',804,'UA','Ukrajina'),"+
            $"('{Guid.NewGuid()}',807,'MK','Makedonie, bývalá jugoslávská republika'),"+
            $"('{Guid.NewGuid()}',818,'EG','Egypt'),"+
            $"('{Guid.NewGuid()}',826,'GB','Spojené království'),"+
            $"('{Guid.NewGuid()}',831,'GG','Guernsey'),"+
            $"('{Guid.NewGuid()}',832,'JE','Jersey'),"+
            $"('{Guid.NewGuid()}',833,'IM','Ostrov Man'),"+
            $"('{Guid.NewGuid()}',834,'TZ','Tanzanská sjednocená republika'),"+
            $"('{Guid.NewGuid()}',840,'US','Spojené státy'),"+
            $"('{Guid.NewGuid()}',850,'VI','Americké Panenské ostrovy'),"+
            $"('{Guid.NewGuid()}',854,'BF','Burkina Faso'),"+
            $"('{Guid.NewGuid()}',858,'UY','Uruguay'),"+
            $"('{Guid.NewGuid()}',860,'UZ','Uzbekistán'),"+
            $"('{Guid.NewGuid()}',862,'VE','Venezuela'),"+
            $"('{Guid.NewGuid()}',876,'WF','Wallis a Futuna'),"+
            $"('{Guid.NewGuid()}',882,'WS','Samoa'),"+
            $"('{Guid.NewGuid()}',887,'YE','Jemen'),"+
            $"('{Guid.NewGuid()}',894,'ZM','Zambie');";

        /// <summary>
        /// Runs the inherited initialization and then the seed insert. The statement writes to the
        /// Id, NumericCode, Code and Name columns of Country, so those columns must exist when it
        /// executes, or the Execute call fails. The method makes no check for rows that are already
        /// there. Every tuple is a single-quoted SQL literal for its text values, so any name added
        /// later that contains an apostrophe has to write it doubled to keep the statement
        /// parseable. Every tuple ends with a comma except the last, which closes the statement
        /// with a semicolon.
        /// </summary>
        public override void Initialize()
        {
            // Putting both steps in one RunInTransaction callback makes the base initialization
            // and the seed insert part of the same transaction, rather than two separately
            // committed operations.
            Connection.RunInTransaction(() => {
                // The base step comes first inside the transaction, ahead of the insert that
                // depends on the table. Leaving out this call in the override would skip whatever
                // the inherited Initialize does.
                base.Initialize();
                // Sends the whole multi-row statement as one command. The text is fixed, so the Id
                // values are the ones generated when the static field was initialized, not fresh
                // ones for this call. A second Initialize in the same process would send exactly
                // the same Ids, names and codes again.
                Connection.Execute(CountryInsertStatement);
            });
        }
    }
}
