/*
 * Holds the static selection logic and the fixed table of countries that the static constructor
 * stores in Countries. SelectCountry works only on the shared Country objects. It first clears
 * IsSelected on every entry that has it set, then sets it on the first entry whose
 * CountryAttribute equals the argument, so when it returns at most one entry is selected.
 * GetCountries runs once, from the static constructor, and its list order becomes both the order
 * in which OnLoaded queues items and the search order of SelectCountry. The ListBox's own
 * SelectedItem and SelectedIndex are never touched here.
 */
namespace Evvivia.Themes.Map.Controls
{
    using System.Collections.Generic;
    using System.Linq;
    using Models.Enums;
    using Models.Vpn.Models;

    /// <summary>
    /// Represents a custom list box control for displaying countries on a map.
    /// </summary>
    public partial class MapListBox
    {
        /// <summary>
        /// Selects a country based on the provided country attribute.
        /// </summary>
        public static void SelectCountry(CountryAttribute countryAttribute)
        {
            // Deselect all other countries
            foreach (var item in Countries.Where(c => c.IsSelected))
            {
                // Clearing happens before the Нет check and before the lookup, so every call
                // starts from no selection. Passing Нет, or an attribute that has no entry in the
                // table, therefore leaves nothing selected. Assigning a property while enumerating
                // does not raise a collection-modified exception, because Where streams over the
                // list without adding or removing items. For example, if Китай is selected and
                // SelectCountry(CountryAttribute.Япония) is called, Китай is cleared in this loop
                // and Япония is set further down.
                item.IsSelected = false;
            }

            // If the country attribute is empty, return
            if (countryAttribute == CountryAttribute.Нет)
            {
                // Because this return comes after the clearing loop, a call with Нет acts as a
                // request to clear every selection. Because it comes before the lookup, no entry
                // can ever be selected through Нет.
                return;
            }

            // Select the country that matches the provided country attribute
            var country = Countries.FirstOrDefault(c => c.CountryAttribute.Equals(countryAttribute));
            // FirstOrDefault scans in table order and stops at the first match, so if two entries
            // ever shared an attribute, only the earlier one would be selected. With no match it
            // yields null, and this check skips the assignment. The clearing loop is then the
            // call's only effect.
            if (country != null)
            {
                // This sets the flag on the shared instance held in Countries. OnLoaded adds that
                // same object to every MapListBox's collection, so the change applies to the items
                // of all instances, not to a single control.
                country.IsSelected = true;
            }
        }

        /// <summary>
        /// Retrieves a collection of Country objects that are supported.
        /// </summary>
        private static IEnumerable<Country> GetCountries()
        {
            // Each entry passes an attribute and either two numbers or four. The four-number form
            // is used for Канада, Намибия, Соединенные_Штаты_Америки and the run from Монтсеррат
            // to the end. How the two-number form fills in the rest is up to the Country
            // constructor. The first value spans 0 (Тонга) to 1997.9 (Тувалу), and the second
            // spans 0 (Гренландия) to 827 (Фолклендские_острова). In the four-number entries the
            // third value is usually about 1.35 times the fourth: Канада gives 431.6 / 320 ≈
            // 1.349, and Монтсеррат gives 3.911 / 2.9 ≈ 1.349.
            var countries = new List<Country>
            {
                new(CountryAttribute.Афганистан, 1310.6, 253.8),
                new(CountryAttribute.Ангола, 1050.5, 529.3),
                new(CountryAttribute.Албания, 1085.1, 227),
                new(CountryAttribute.ОАЭ, 1270.4, 333.5),
                new(CountryAttribute.Армения, 1211.8, 236.2),
                new(CountryAttribute.Аргентина, 603.1, 641),
                new(CountryAttribute.Австралия, 1602.2, 569.3),
                new(CountryAttribute.Азербайджан, 1218.8, 232.3),
                new(CountryAttribute.Австрия, 1032.9, 187),
                new(CountryAttribute.Бурунди, 1149.8, 515.9),
                new(CountryAttribute.Бельгия, 997.6, 171.9),
                new(CountryAttribute.Бенин, 989.7, 422.3),
                new(CountryAttribute.Болгария, 1099.9, 217.2),
                new(CountryAttribute.Белиз, 485.1, 382),
                new(CountryAttribute.БиГ, 1065.5, 210.9),
                new(CountryAttribute.Буркина_Фасо, 954.5, 403.8),
                new(CountryAttribute.Бангладеш, 1471.1, 331),
                new(CountryAttribute.Беларусь, 1097.4, 143.3),
                new(CountryAttribute.Боливия, 593.3, 563.5),
                new(CountryAttribute.Бруней, 1632.1, 465.8),
                new(CountryAttribute.Бутан, 1472.6, 319.2),
                new(CountryAttribute.Ботсвана, 1095.2, 614.2),
                new(CountryAttribute.Бразилия, 567, 467.2),
                new(CountryAttribute.ЦАР, 1067.2, 429.3),
                new(CountryAttribute.Канада, 347.2, 1.5, 431.6, 320),
                new(CountryAttribute.Швейцария, 1015.7, 194.4),
                new(CountryAttribute.Китай, 1371.3, 159.7),
                new(CountryAttribute.Кот_дИвуар, 936.7, 433.3),
                new(CountryAttribute.Камерун, 1033.4, 418.3),
                new(CountryAttribute.ДР_Конго, 1054.3, 467.1),
                new(CountryAttribute.Конго, 1048.2, 476.9),
                new(CountryAttribute.Колумбия, 537.6, 421),
                new(CountryAttribute.Коста_Рика, 500.7, 428.8),
                new(CountryAttribute.Куба, 513.7, 351.9),
                new(CountryAttribute.Чехия, 1045.5, 174.1),
                new(CountryAttribute.Германия, 1014.4, 150.5),
                new(CountryAttribute.Джибути, 1220.1, 419.3),
                new(CountryAttribute.Дания, 1023.2, 133.9),
                new(CountryAttribute.Доминиканская_Республика, 583.7, 373.2),
                new(CountryAttribute.Алжир, 937.7, 262.5),
                new(CountryAttribute.Эквадор, 526.4, 492),
                new(CountryAttribute.Египет, 1119.8, 298),
                new(CountryAttribute.Эритрея, 1189.3, 385.3),
                new(CountryAttribute.Эстония, 1091.8, 122.8),
                new(CountryAttribute.Эфиопия, 1171.6, 404.8),
                new(CountryAttribute.Финляндия, 1070.4, 63.2),
                new(CountryAttribute.Габон, 1035.2, 485.9),
                new(CountryAttribute.Великобритания, 949.2, 128.5),
                new(CountryAttribute.Грузия, 1190.3, 221.5),
                new(CountryAttribute.Гана, 967, 429.6),
                new(CountryAttribute.Гвинея, 900, 420),
                new(CountryAttribute.Гамбия, 890.6, 411.7),
                new(CountryAttribute.Гвинея_Бисау, 891.4, 419.7),
                new(CountryAttribute.Экваториальная_Гвинея, 1038.1, 486.2),
                new(CountryAttribute.Греция, 1090.8, 232.5),
                new(CountryAttribute.Гренландия, 718.6, 0),
                new(CountryAttribute.Гватемала, 467.3, 386.4),
                new(CountryAttribute.Гайана, 637.8, 447.1),
                new(CountryAttribute.Гондурас, 483.4, 398.1),
                new(CountryAttribute.Хорватия, 1054.7, 202.9),
                new(CountryAttribute.Гаити, 596.5, 373),
                new(CountryAttribute.Венгрия, 1066.8, 189.6),
                new(CountryAttribute.Индонезия, 1524.8, 465.6),
                new(CountryAttribute.Индия, 1362.5, 272.9),
                new(CountryAttribute.Ирландия, 936.9, 149.6),
                new(CountryAttribute.Иран, 1216.5, 245.9),
                new(CountryAttribute.Ирак, 1194, 260.8),
                new(CountryAttribute.Исландия, 881.2, 83.1),
                new(CountryAttribute.Израиль, 1171.1, 287.2),
                new(CountryAttribute.Италия, 1019.6, 199.1),
                new(CountryAttribute.Ямайка, 547.8, 381.9),
                new(CountryAttribute.Иордания, 1175.7, 286.5),
                new(CountryAttribute.Япония, 1681.7, 208.9),
                new(CountryAttribute.Казахстан, 1216.4, 148),
                new(CountryAttribute.Кения, 1177.5, 465.5),
                new(CountryAttribute.Киргизия, 1348.6, 223.1),
                new(CountryAttribute.Камбоджа, 1561, 407.3),
                new(CountryAttribute.Корея, 1651.9, 253),
                new(CountryAttribute.Кувейт, 1239.5, 307.8),
                new(CountryAttribute.Лаос, 1542.5, 356.6),
                new(CountryAttribute.Ливан, 1174.5, 278.4),
                new(CountryAttribute.Либерия, 920.6, 446),
                new(CountryAttribute.Ливия, 1036.6, 288.1),
                new(CountryAttribute.Шри_Ланка, 1435.8, 437.8),
                new(CountryAttribute.Лесото, 1132.4, 684.7),
                new(CountryAttribute.Литва, 1084.2, 142.1),
                new(CountryAttribute.Люксембург, 1013.4, 180.3),
                new(CountryAttribute.Латвия, 1083.7, 132.5),
                new(CountryAttribute.Марокко, 890.8, 271.2),
                new(CountryAttribute.Молдова, 1117.9, 190.6),
                new(CountryAttribute.Мадагаскар, 1225.4, 578.1),
                new(CountryAttribute.Мексика, 353.3, 290.7),
                new(CountryAttribute.Северная_Македония, 1091.4, 229.3),
                new(CountryAttribute.Мали, 917, 340.5),
                new(CountryAttribute.Мьянма, 1498.1, 318.9),
                new(CountryAttribute.Черногория, 1080.5, 221.7),
                new(CountryAttribute.Монголия, 1419.3, 168.4),
                new(CountryAttribute.Мозамбик, 1154.8, 567.1),
                new(CountryAttribute.Мавритания, 890.5, 324.9),
                new(CountryAttribute.Малави, 1169.1, 560.1),
                new(CountryAttribute.Малайзия, 1551.6, 456.3),
                new(CountryAttribute.Намибия, 1051, 609.6, 113.4, 79.7),
                new(CountryAttribute.Нигер, 987, 350.1),
                new(CountryAttribute.Нигерия, 1000.6, 411.8),
                new(CountryAttribute.Никарагуа, 492, 404.4),
                new(CountryAttribute.Норвегия, 1007.5, 11.6),
                new(CountryAttribute.Непал, 1422.9, 305.5),
                new(CountryAttribute.Оман, 1275.4, 331.4),
                new(CountryAttribute.Пакистан, 1316.9, 262.4),
                new(CountryAttribute.Панама, 516.5, 439.1),
                new(CountryAttribute.Перу, 524.3, 501.2),
                new(CountryAttribute.Филиппины, 1647.5, 382),
                new(CountryAttribute.Папуа_Новая_Гвинея, 1781.9, 516.9),
                new(CountryAttribute.Польша, 1052.9, 151.3),
                new(CountryAttribute.КНДР, 1634.9, 225.1),
                new(CountryAttribute.Парагвай, 637.6, 625),
                new(CountryAttribute.Палестина, 1174.5, 292),
                new(CountryAttribute.Катар, 1265, 333.2),
                new(CountryAttribute.Румыния, 1087.4, 192.1),
                new(CountryAttribute.Руанда, 1149.8, 508.1),
                new(CountryAttribute.Западная_Сахара, 890.5, 323.3),
                new(CountryAttribute.Саудовская_Аравия, 1175, 294.3),
                new(CountryAttribute.Судан, 1108.9, 359.6),
                new(CountryAttribute.Южный_Судан, 1120.3, 422.2),
                new(CountryAttribute.Сенегал, 886.4, 394.3),
                new(CountryAttribute.Сьерра_Леоне, 910.5, 436.3),
                new(CountryAttribute.Сальвадор, 478.8, 408.2),
                new(CountryAttribute.Сербия, 1080.5, 205),
                new(CountryAttribute.Суринам, 656.6, 462.1),
                new(CountryAttribute.Словакия, 1069.3, 183.7),
                new(CountryAttribute.Словения, 1054.5, 200.7),
                new(CountryAttribute.Швеция, 1035.8, 68.9),
                new(CountryAttribute.Эсватини, 1153.9, 665.6),
                new(CountryAttribute.Сирия, 1176.9, 261.8),
                new(CountryAttribute.Чад, 1061.4, 350.5),
                new(CountryAttribute.Того, 985.1, 430.1),
                new(CountryAttribute.Таиланд, 1529.1, 369.7),
                new(CountryAttribute.Таджикистан, 1339.3, 238),
                new(CountryAttribute.Туркменистан, 1257.1, 226.6),
                new(CountryAttribute.Восточный_Тимор, 1691.3, 553.9),
                new(CountryAttribute.Тунис, 1025.7, 261.1),
                new(CountryAttribute.Турция, 1120.5, 230.5),
                new(CountryAttribute.Тайвань, 1650, 338.4),
                new(CountryAttribute.Танзания, 1153, 507.3),
                new(CountryAttribute.Уганда, 1153, 473.5),
                new(CountryAttribute.Украина, 1095.2, 166.6),
                new(CountryAttribute.Уругвай, 671, 694.1),
                new(CountryAttribute.Узбекистан, 1269.6, 208.7),
                new(CountryAttribute.Венесуэла, 571.3, 422.7),
                new(CountryAttribute.Вьетнам, 1551.9, 350.9),
                new(CountryAttribute.Йемен, 1224.4, 378.8),
                new(CountryAttribute.Замбия, 1108, 553.7),
                new(CountryAttribute.Зимбабве, 1126.6, 600.4),
                new(CountryAttribute.Сомали, 1217.6, 423.6),
                new(CountryAttribute.Косово, 1088.8, 223.3),
                new(CountryAttribute.ЮАР, 1074.7, 642.7),
                new(CountryAttribute.Новая_Зеландия, 1826.1, 722),
                new(CountryAttribute.Чили, 592.3, 613.7),
                new(CountryAttribute.Нидерланды, 1001.5, 159.4),
                new(CountryAttribute.Португалия, 935.3, 229.6),
                new(CountryAttribute.Россия, 1078.9, 9.2),
                new(CountryAttribute.Испания, 937.1, 220.3),
                new(CountryAttribute.Франция, 962.5, 173.9),
                new(CountryAttribute.Соединенные_Штаты_Америки, 98.6, 56.9, 548.6, 406.8),
                new(CountryAttribute.Французская_Гвиана, 676.3, 463.9),
                new(CountryAttribute.Аруба, 590.9, 419.7),
                new(CountryAttribute.Ангилья, 633, 383.5),
                new(CountryAttribute.Американское_Самоа, 25.6, 592.1),
                new(CountryAttribute.Антигуа_и_Барбуда, 639, 387.2),
                new(CountryAttribute.Бахрейн, 1263, 332.3),
                new(CountryAttribute.Багамы, 551.5, 327.9),
                new(CountryAttribute.Сен_Бартелеми, 634.1, 385.7),
                new(CountryAttribute.Бермуды, 635.5, 292.9),
                new(CountryAttribute.Барбадос, 649.8, 415.1),
                new(CountryAttribute.Коморы, 1228.9, 573.8),
                new(CountryAttribute.Кабо_Верде, 843.5, 390.4),
                new(CountryAttribute.Кюрасао, 595.8, 421.3),
                new(CountryAttribute.Каймановы_острова, 531.5, 374),
                new(CountryAttribute.Кипр, 1157.8, 274.9),
                new(CountryAttribute.Доминика, 640.5, 400.5),
                new(CountryAttribute.Фолклендские_острова, 686.8, 827),
                new(CountryAttribute.Фарерские_острова, 952.4, 106.6),
                new(CountryAttribute.Микронезия, 1764.9, 439.3),
                new(CountryAttribute.Гренада, 637.5, 422.3),
                new(CountryAttribute.Гуам, 1799, 413.2),
                new(CountryAttribute.Сент_Китс_и_Невис, 633.7, 389),
                new(CountryAttribute.Сент_Люсия, 642, 410.3),
                new(CountryAttribute.Сен_Мартен, 632.8, 384.5),
                new(CountryAttribute.Мальдивы, 1401.7, 473.7),
                new(CountryAttribute.Маршалловы_Острова, 1952.8, 455),
                new(CountryAttribute.Мальта, 1060.8, 269.2),
                new(CountryAttribute.Монтсеррат, 636.9, 392.9, 3.911, 2.9),
                new(CountryAttribute.Северные_Марианские_острова, 1798.1, 380.1, 43.29, 32.1),
                new(CountryAttribute.Маврикий, 1304.3, 627.1, 36.8, 27.29),
                new(CountryAttribute.Новая_Каледония, 1897.1, 627.3, 28.46, 21.1),
                new(CountryAttribute.Науру, 1931.7, 504, 3.102, 2.3),
                new(CountryAttribute.Палау, 1745.8, 451.8, 5.125, 3.8),
                new(CountryAttribute.Пуэрто_Рико, 605.8, 381.9, 16.9, 12.53),
                new(CountryAttribute.Французская_Полинезия, 136.7, 557.2, 166, 123.1),
                new(CountryAttribute.Синт_Мартен, 632.8, 384.9, 2.967, 2.2),
                new(CountryAttribute.Сан_Томе_и_Принсипи, 1022, 489.9, 17.13, 12.7),
                new(CountryAttribute.Сейшелы, 1246.4, 530.2, 55.4, 41.08),
                new(CountryAttribute.Теркс_и_Кайкос, 583.7, 359.8, 6, 4.449),
                new(CountryAttribute.Тонга, 0, 600.8, 53.54, 39.7),
                new(CountryAttribute.Тринидад_и_Тобаго, 635.9, 428, 13.89, 10.3),
                new(CountryAttribute.Тувалу, 1997.9, 555.4, 2.967, 2.2),
                new(CountryAttribute.Сент_Винсент_и_Гренадины, 640.6, 415, 4.72, 3.5),
                new(CountryAttribute.Британские_Виргинские_острова, 624.2, 382.3, 3.372, 2.5),
                new(CountryAttribute.Виргинские_острова_США, 622.2, 382.8, 8.766, 6.5),
                new(CountryAttribute.Вануату, 1920.1, 584.9, 64.6, 47.9),
                new(CountryAttribute.Самоа, 13.7, 587.3, 10.1, 7.489),
                new(CountryAttribute.Мартиника, 641.6, 405.3, 6.743, 5),
                new(CountryAttribute.Канарские_острова, 885.8, 313.1, 28.3, 20.98),
                new(CountryAttribute.Майотта, 1238.9, 582.1, 5.529, 4.1),
                new(CountryAttribute.Реюньон, 1292.4, 634.8, 7.013, 5.2),
                new(CountryAttribute.Гваделупа, 639.1, 394.8, 8.227, 6.1),
                new(CountryAttribute.Фиджи, 1975.9, 604.5, 29, 21.5),
                new(CountryAttribute.Соломоновы_Острова, 1864.7, 543.2, 63.6, 47.16),
                new(CountryAttribute.Бонайре, 600, 421.8, 5.125, 3.8),
                new(CountryAttribute.Синт_Эстатиус, 633.1, 388.4, 3.102, 2.3),
                new(CountryAttribute.Саба, 631.7, 387.5, 2.967, 2.2),
            };

            // The List itself is returned, typed as IEnumerable, so Countries is not rebuilt on
            // each enumeration. OnLoaded and SelectCountry always iterate the same Country
            // instances, which is what lets a selection made here reach every control. Because
            // this runs inside the static constructor, an exception thrown while building the
            // list, for instance by a Country constructor, would surface as a
            // TypeInitializationException on first use of MapListBox. That covers the first
            // instance created as well as the first SelectCountry call.
            return countries;
        }
    }
}
