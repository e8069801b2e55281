namespace ManagerServer.Extensions
{
    internal static class Countries
    {
        public static string ToDisplayName(this ManagerExtensions.Country code)
        {
            switch (code)
            {
                // Each case returns at once, so there is no break and no fall-through; changing a
                // name means editing only that one literal. Example: Country.AF matches here,
                // "Afghanistan" is returned, and no later case is looked at.
                case ManagerExtensions.Country.AF: return "Afghanistan";
                case ManagerExtensions.Country.AL: return "Albania";
                case ManagerExtensions.Country.AQ: return "Antarctica";
                // Member names do not always share letters with the English name, as here where DZ
                // maps to "Algeria". When adding or checking a case, pair the member with its name
                // by the code itself, not by spelling.
                case ManagerExtensions.Country.DZ: return "Algeria";
                case ManagerExtensions.Country.AS: return "American Samoa";
                case ManagerExtensions.Country.AD: return "Andorra";
                case ManagerExtensions.Country.AO: return "Angola";
                case ManagerExtensions.Country.AG: return "Antigua and Barbuda";
                case ManagerExtensions.Country.AZ: return "Azerbaijan";
                case ManagerExtensions.Country.AR: return "Argentina";
                case ManagerExtensions.Country.AU: return "Australia";
                case ManagerExtensions.Country.AT: return "Austria";
                case ManagerExtensions.Country.BS: return "Bahamas";
                case ManagerExtensions.Country.BH: return "Bahrain";
                case ManagerExtensions.Country.BD: return "Bangladesh";
                case ManagerExtensions.Country.AM: return "Armenia";
                case ManagerExtensions.Country.BB: return "Barbados";
                case ManagerExtensions.Country.BE: return "Belgium";
                case ManagerExtensions.Country.BM: return "Bermuda";
                case ManagerExtensions.Country.BT: return "Bhutan";
                case ManagerExtensions.Country.BO: return "Bolivia";
                case ManagerExtensions.Country.BA: return "Bosnia and Herzegovina";
                case ManagerExtensions.Country.BW: return "Botswana";
                case ManagerExtensions.Country.BV: return "Bouvet Island";
                case ManagerExtensions.Country.BR: return "Brazil";
                case ManagerExtensions.Country.BZ: return "Belize";
                case ManagerExtensions.Country.IO: return "British Indian Ocean Territory";
                // SB maps to "Solomon Islands" even though it sits among B entries. The list is
                // sorted neither by member name nor by display name, so finding a given code needs
                // a text search rather than an alphabetical scan. Because matching goes by label
                // alone, an entry that looks out of place still returns the right text.
                case ManagerExtensions.Country.SB: return "Solomon Islands";
                case ManagerExtensions.Country.VG: return "British Virgin Islands";
                case ManagerExtensions.Country.BN: return "Brunei";
                case ManagerExtensions.Country.BG: return "Bulgaria";
                case ManagerExtensions.Country.MM: return "Myanmar";
                case ManagerExtensions.Country.BI: return "Burundi";
                case ManagerExtensions.Country.BY: return "Belarus";
                case ManagerExtensions.Country.KH: return "Cambodia";
                case ManagerExtensions.Country.CM: return "Cameroon";
                case ManagerExtensions.Country.CA: return "Canada";
                case ManagerExtensions.Country.CV: return "Cape Verde";
                case ManagerExtensions.Country.KY: return "Cayman Islands";
                case ManagerExtensions.Country.CF: return "Central African Republic";
                case ManagerExtensions.Country.LK: return "Sri Lanka";
                case ManagerExtensions.Country.TD: return "Chad";
                case ManagerExtensions.Country.CL: return "Chile";
                case ManagerExtensions.Country.CN: return "China";
                case ManagerExtensions.Country.TW: return "Taiwan";
                case ManagerExtensions.Country.CX: return "Christmas Island";
                // Some names carry punctuation, such as the parentheses here. Code that builds
                // file names, URLs or query strings from the result has to escape or encode it;
                // showing it in a UI needs nothing extra.
                case ManagerExtensions.Country.CC: return "Cocos (Keeling) Islands";
                case ManagerExtensions.Country.CO: return "Colombia";
                case ManagerExtensions.Country.KM: return "Comoros";
                case ManagerExtensions.Country.YT: return "Mayotte";
                // CG and the next case, CD, return "Congo" and "Congo (DRC)", two different
                // strings. A caller that maps a display name back to a Country by comparing text
                // can therefore tell these two apart.
                case ManagerExtensions.Country.CG: return "Congo";
                case ManagerExtensions.Country.CD: return "Congo (DRC)";
                case ManagerExtensions.Country.CK: return "Cook Islands";
                case ManagerExtensions.Country.CR: return "Costa Rica";
                case ManagerExtensions.Country.HR: return "Croatia";
                case ManagerExtensions.Country.CU: return "Cuba";
                case ManagerExtensions.Country.CY: return "Cyprus";
                case ManagerExtensions.Country.CZ: return "Czech Republic";
                case ManagerExtensions.Country.BJ: return "Benin";
                case ManagerExtensions.Country.DK: return "Denmark";
                case ManagerExtensions.Country.DM: return "Dominica";
                case ManagerExtensions.Country.DO: return "Dominican Republic";
                case ManagerExtensions.Country.EC: return "Ecuador";
                case ManagerExtensions.Country.SV: return "El Salvador";
                case ManagerExtensions.Country.GQ: return "Equatorial Guinea";
                case ManagerExtensions.Country.ET: return "Ethiopia";
                case ManagerExtensions.Country.ER: return "Eritrea";
                case ManagerExtensions.Country.EE: return "Estonia";
                case ManagerExtensions.Country.FO: return "Faroe Islands";
                case ManagerExtensions.Country.FK: return "Falkland Islands";
                case ManagerExtensions.Country.GS: return "South Georgia and the South Sandwich Islands";
                case ManagerExtensions.Country.FJ: return "Fiji";
                case ManagerExtensions.Country.FI: return "Finland";
                // This literal starts with a non-ASCII letter, so the source file must be saved in
                // an encoding that keeps it. Output written as ASCII would lose or replace the
                // letter, while inside the process .NET holds it unchanged as UTF-16.
                case ManagerExtensions.Country.AX: return "Åland Islands";
                case ManagerExtensions.Country.FR: return "France";
                case ManagerExtensions.Country.GF: return "French Guiana";
                case ManagerExtensions.Country.PF: return "French Polynesia";
                case ManagerExtensions.Country.TF: return "French Southern Territories";
                case ManagerExtensions.Country.DJ: return "Djibouti";
                case ManagerExtensions.Country.GA: return "Gabon";
                case ManagerExtensions.Country.GE: return "Georgia";
                case ManagerExtensions.Country.GM: return "Gambia";
                // The returned text is a fixed English label. Nothing here reads CultureInfo or
                // resource files, so a caller that needs the name in another language has to
                // translate it separately.
                case ManagerExtensions.Country.PS: return "State of Palestine";
                case ManagerExtensions.Country.DE: return "Germany";
                case ManagerExtensions.Country.GH: return "Ghana";
                case ManagerExtensions.Country.GI: return "Gibraltar";
                case ManagerExtensions.Country.KI: return "Kiribati";
                case ManagerExtensions.Country.GR: return "Greece";
                case ManagerExtensions.Country.GL: return "Greenland";
                case ManagerExtensions.Country.GD: return "Grenada";
                case ManagerExtensions.Country.GP: return "Guadeloupe";
                case ManagerExtensions.Country.GU: return "Guam";
                case ManagerExtensions.Country.GT: return "Guatemala";
                case ManagerExtensions.Country.GN: return "Guinea";
                case ManagerExtensions.Country.GY: return "Guyana";
                case ManagerExtensions.Country.HT: return "Haiti";
                case ManagerExtensions.Country.HM: return "Heard Island and McDonald Islands";
                case ManagerExtensions.Country.VA: return "Vatican City";
                case ManagerExtensions.Country.HN: return "Honduras";
                // The names are string literals, which the runtime interns. Repeated calls for the
                // same member therefore hand back the same string instance without allocating a
                // new one.
                case ManagerExtensions.Country.HK: return "Hong Kong SAR";
                case ManagerExtensions.Country.HU: return "Hungary";
                case ManagerExtensions.Country.IS: return "Iceland";
                case ManagerExtensions.Country.IN: return "India";
                case ManagerExtensions.Country.ID: return "Indonesia";
                case ManagerExtensions.Country.IR: return "Iran";
                case ManagerExtensions.Country.IQ: return "Iraq";
                case ManagerExtensions.Country.IE: return "Ireland";
                case ManagerExtensions.Country.IL: return "Israel";
                case ManagerExtensions.Country.IT: return "Italy";
                // This name contains a non-ASCII letter and an apostrophe. The apostrophe matters
                // when the text goes unescaped into a single-quoted context such as a SQL literal
                // or a JavaScript string, so such callers must escape it.
                case ManagerExtensions.Country.CI: return "Côte d'Ivoire";
                case ManagerExtensions.Country.JM: return "Jamaica";
                case ManagerExtensions.Country.JP: return "Japan";
                case ManagerExtensions.Country.KZ: return "Kazakhstan";
                case ManagerExtensions.Country.JO: return "Jordan";
                case ManagerExtensions.Country.KE: return "Kenya";
                case ManagerExtensions.Country.KP: return "North Korea";
                case ManagerExtensions.Country.KR: return "South Korea";
                case ManagerExtensions.Country.KW: return "Kuwait";
                case ManagerExtensions.Country.KG: return "Kyrgyzstan";
                case ManagerExtensions.Country.LA: return "Laos";
                case ManagerExtensions.Country.LB: return "Lebanon";
                case ManagerExtensions.Country.LS: return "Lesotho";
                case ManagerExtensions.Country.LV: return "Latvia";
                case ManagerExtensions.Country.LR: return "Liberia";
                case ManagerExtensions.Country.LY: return "Libya";
                case ManagerExtensions.Country.LI: return "Liechtenstein";
                case ManagerExtensions.Country.LT: return "Lithuania";
                case ManagerExtensions.Country.LU: return "Luxembourg";
                case ManagerExtensions.Country.MO: return "Macao";
                case ManagerExtensions.Country.MG: return "Madagascar";
                case ManagerExtensions.Country.MW: return "Malawi";
                case ManagerExtensions.Country.MY: return "Malaysia";
                case ManagerExtensions.Country.MV: return "Maldives";
                case ManagerExtensions.Country.ML: return "Mali";
                case ManagerExtensions.Country.MT: return "Malta";
                case ManagerExtensions.Country.MQ: return "Martinique";
                case ManagerExtensions.Country.MR: return "Mauritania";
                case ManagerExtensions.Country.MU: return "Mauritius";
                case ManagerExtensions.Country.MX: return "Mexico";
                case ManagerExtensions.Country.MC: return "Monaco";
                case ManagerExtensions.Country.MN: return "Mongolia";
                case ManagerExtensions.Country.MD: return "Moldova";
                case ManagerExtensions.Country.ME: return "Montenegro";
                case ManagerExtensions.Country.MS: return "Montserrat";
                case ManagerExtensions.Country.MA: return "Morocco";
                case ManagerExtensions.Country.MZ: return "Mozambique";
                case ManagerExtensions.Country.OM: return "Oman";
                case ManagerExtensions.Country.NA: return "Namibia";
                case ManagerExtensions.Country.NR: return "Nauru";
                case ManagerExtensions.Country.NP: return "Nepal";
                case ManagerExtensions.Country.NL: return "Netherlands";
                case ManagerExtensions.Country.CW: return "Curacao";
                case ManagerExtensions.Country.AW: return "Aruba";
                case ManagerExtensions.Country.SX: return "Sint Maarten";
                // Matching is by exact Country value only. This method gives no way to get a name
                // from a code string; a caller holding the text "BQ" must first turn it into a
                // Country value.
                case ManagerExtensions.Country.BQ: return "Caribbean Netherlands";
                case ManagerExtensions.Country.NC: return "New Caledonia";
                case ManagerExtensions.Country.VU: return "Vanuatu";
                case ManagerExtensions.Country.NZ: return "New Zealand";
                case ManagerExtensions.Country.NI: return "Nicaragua";
                case ManagerExtensions.Country.NE: return "Niger";
                case ManagerExtensions.Country.NG: return "Nigeria";
                case ManagerExtensions.Country.NU: return "Niue";
                case ManagerExtensions.Country.NF: return "Norfolk Island";
                case ManagerExtensions.Country.NO: return "Norway";
                case ManagerExtensions.Country.MP: return "Northern Mariana Islands";
                case ManagerExtensions.Country.UM: return "United States Minor Outlying Islands";
                case ManagerExtensions.Country.FM: return "Federated States of Micronesia";
                case ManagerExtensions.Country.MH: return "Marshall Islands";
                case ManagerExtensions.Country.PW: return "Palau";
                case ManagerExtensions.Country.PK: return "Pakistan";
                case ManagerExtensions.Country.PA: return "Panama";
                case ManagerExtensions.Country.PG: return "Papua New Guinea";
                case ManagerExtensions.Country.PY: return "Paraguay";
                case ManagerExtensions.Country.PE: return "Peru";
                case ManagerExtensions.Country.PH: return "Philippines";
                case ManagerExtensions.Country.PN: return "Pitcairn";
                case ManagerExtensions.Country.PL: return "Poland";
                case ManagerExtensions.Country.PT: return "Portugal";
                case ManagerExtensions.Country.GW: return "Guinea-Bissau";
                // These strings are what users see. Changing one affects every caller that shows
                // or stores display names, while ToISO output for the same value stays as it is,
                // since the two switches share nothing.
                case ManagerExtensions.Country.TL: return "East Timor";
                case ManagerExtensions.Country.PR: return "Puerto Rico";
                case ManagerExtensions.Country.QA: return "Qatar";
                case ManagerExtensions.Country.RE: return "Reunion";
                case ManagerExtensions.Country.RO: return "Romania";
                case ManagerExtensions.Country.RU: return "Russian Federation";
                case ManagerExtensions.Country.RW: return "Rwanda";
                case ManagerExtensions.Country.BL: return "Saint Barthelemy";
                // This name contains a comma. Writing display names into comma-separated output
                // needs the field quoted, or the name splits into two columns.
                case ManagerExtensions.Country.SH: return "Saint Helena, Ascension and Tristan da Cunha";
                case ManagerExtensions.Country.KN: return "Saint Kitts and Nevis";
                case ManagerExtensions.Country.AI: return "Anguilla";
                case ManagerExtensions.Country.LC: return "Saint Lucia";
                case ManagerExtensions.Country.MF: return "Collectivity of Saint Martin";
                case ManagerExtensions.Country.PM: return "Saint Pierre and Miquelon";
                case ManagerExtensions.Country.VC: return "Saint Vincent and the Grenadines";
                case ManagerExtensions.Country.SM: return "San Marino";
                case ManagerExtensions.Country.ST: return "Sao Tome and Principe";
                case ManagerExtensions.Country.SA: return "Saudi Arabia";
                case ManagerExtensions.Country.SN: return "Senegal";
                case ManagerExtensions.Country.RS: return "Serbia";
                case ManagerExtensions.Country.SC: return "Seychelles";
                case ManagerExtensions.Country.SL: return "Sierra Leone";
                case ManagerExtensions.Country.SG: return "Singapore";
                case ManagerExtensions.Country.SK: return "Slovakia";
                case ManagerExtensions.Country.VN: return "Vietnam";
                case ManagerExtensions.Country.SI: return "Slovenia";
                case ManagerExtensions.Country.SO: return "Somalia";
                case ManagerExtensions.Country.ZA: return "South Africa";
                case ManagerExtensions.Country.ZW: return "Zimbabwe";
                case ManagerExtensions.Country.ES: return "Spain";
                case ManagerExtensions.Country.SS: return "South Sudan";
                case ManagerExtensions.Country.SD: return "Sudan";
                case ManagerExtensions.Country.EH: return "Western Sahara";
                case ManagerExtensions.Country.SR: return "Suriname";
                case ManagerExtensions.Country.SJ: return "Svalbard and Jan Mayen";
                case ManagerExtensions.Country.SZ: return "Swaziland";
                case ManagerExtensions.Country.SE: return "Sweden";
                case ManagerExtensions.Country.CH: return "Switzerland";
                case ManagerExtensions.Country.SY: return "Syrian Arab Republic";
                case ManagerExtensions.Country.TJ: return "Tajikistan";
                case ManagerExtensions.Country.TH: return "Thailand";
                case ManagerExtensions.Country.TG: return "Togo";
                case ManagerExtensions.Country.TK: return "Tokelau";
                case ManagerExtensions.Country.TO: return "Tonga";
                case ManagerExtensions.Country.TT: return "Trinidad and Tobago";
                case ManagerExtensions.Country.AE: return "United Arab Emirates";
                case ManagerExtensions.Country.TN: return "Tunisia";
                case ManagerExtensions.Country.TR: return "Turkey";
                case ManagerExtensions.Country.TM: return "Turkmenistan";
                case ManagerExtensions.Country.TC: return "Turks and Caicos Islands";
                case ManagerExtensions.Country.TV: return "Tuvalu";
                case ManagerExtensions.Country.UG: return "Uganda";
                case ManagerExtensions.Country.UA: return "Ukraine";
                case ManagerExtensions.Country.MK: return "Republic of Macedonia";
                case ManagerExtensions.Country.EG: return "Egypt";
                case ManagerExtensions.Country.GB: return "United Kingdom";
                case ManagerExtensions.Country.GG: return "Guernsey";
                case ManagerExtensions.Country.JE: return "Jersey";
                case ManagerExtensions.Country.IM: return "Isle of Man";
                case ManagerExtensions.Country.TZ: return "Tanzania";
                // Example trace: Country.US enters the switch, matches this label and returns
                // "United States". The default branch is never reached for a member that has a
                // case.
                case ManagerExtensions.Country.US: return "United States";
                case ManagerExtensions.Country.VI: return "United States Virgin Islands";
                case ManagerExtensions.Country.BF: return "Burkina Faso";
                case ManagerExtensions.Country.UY: return "Uruguay";
                case ManagerExtensions.Country.UZ: return "Uzbekistan";
                case ManagerExtensions.Country.VE: return "Venezuela";
                case ManagerExtensions.Country.WF: return "Wallis and Futuna";
                case ManagerExtensions.Country.WS: return "Samoa";
                case ManagerExtensions.Country.YE: return "Yemen";
                case ManagerExtensions.Country.ZM: return "Zambia";
                // Reached for any value with no case above. A defined member that is not listed
                // returns its member name, so a member XY would give "XY". An integer cast to
                // Country that matches no member comes back as the text Enum.ToString produces for
                // it, typically its digits. Enum.ToString never returns null, so callers always
                // get a string.
                default: return code.ToString();
            }
        }

        public static string ToISO(this ManagerExtensions.Country code)
        {
            switch (code)
            {
                // Example: Country.AF matches here and returns "AF", the same two uppercase
                // letters as the member name. Callers comparing the result with codes from sources
                // that may use lowercase should compare ignoring case.
                case ManagerExtensions.Country.AF: return "AF";
                case ManagerExtensions.Country.AL: return "AL";
                case ManagerExtensions.Country.AQ: return "AQ";
                // DZ returns "DZ", not letters taken from the English name. ToISO and
                // ToDisplayName can therefore start with different letters for the same value, and
                // sorting by one gives a different order than sorting by the other.
                case ManagerExtensions.Country.DZ: return "DZ";
                case ManagerExtensions.Country.AS: return "AS";
                case ManagerExtensions.Country.AD: return "AD";
                case ManagerExtensions.Country.AO: return "AO";
                case ManagerExtensions.Country.AG: return "AG";
                case ManagerExtensions.Country.AZ: return "AZ";
                case ManagerExtensions.Country.AR: return "AR";
                case ManagerExtensions.Country.AU: return "AU";
                case ManagerExtensions.Country.AT: return "AT";
                case ManagerExtensions.Country.BS: return "BS";
                case ManagerExtensions.Country.BH: return "BH";
                case ManagerExtensions.Country.BD: return "BD";
                case ManagerExtensions.Country.AM: return "AM";
                case ManagerExtensions.Country.BB: return "BB";
                case ManagerExtensions.Country.BE: return "BE";
                case ManagerExtensions.Country.BM: return "BM";
                case ManagerExtensions.Country.BT: return "BT";
                case ManagerExtensions.Country.BO: return "BO";
                case ManagerExtensions.Country.BA: return "BA";
                case ManagerExtensions.Country.BW: return "BW";
                case ManagerExtensions.Country.BV: return "BV";
                case ManagerExtensions.Country.BR: return "BR";
                case ManagerExtensions.Country.BZ: return "BZ";
                case ManagerExtensions.Country.IO: return "IO";
                case ManagerExtensions.Country.SB: return "SB";
                case ManagerExtensions.Country.VG: return "VG";
                case ManagerExtensions.Country.BN: return "BN";
                case ManagerExtensions.Country.BG: return "BG";
                case ManagerExtensions.Country.MM: return "MM";
                case ManagerExtensions.Country.BI: return "BI";
                case ManagerExtensions.Country.BY: return "BY";
                case ManagerExtensions.Country.KH: return "KH";
                case ManagerExtensions.Country.CM: return "CM";
                case ManagerExtensions.Country.CA: return "CA";
                case ManagerExtensions.Country.CV: return "CV";
                case ManagerExtensions.Country.KY: return "KY";
                case ManagerExtensions.Country.CF: return "CF";
                case ManagerExtensions.Country.LK: return "LK";
                case ManagerExtensions.Country.TD: return "TD";
                case ManagerExtensions.Country.CL: return "CL";
                case ManagerExtensions.Country.CN: return "CN";
                case ManagerExtensions.Country.TW: return "TW";
                case ManagerExtensions.Country.CX: return "CX";
                case ManagerExtensions.Country.CC: return "CC";
                case ManagerExtensions.Country.CO: return "CO";
                case ManagerExtensions.Country.KM: return "KM";
                case ManagerExtensions.Country.YT: return "YT";
                case ManagerExtensions.Country.CG: return "CG";
                case ManagerExtensions.Country.CD: return "CD";
                case ManagerExtensions.Country.CK: return "CK";
                case ManagerExtensions.Country.CR: return "CR";
                case ManagerExtensions.Country.HR: return "HR";
                case ManagerExtensions.Country.CU: return "CU";
                case ManagerExtensions.Country.CY: return "CY";
                case ManagerExtensions.Country.CZ: return "CZ";
                case ManagerExtensions.Country.BJ: return "BJ";
                case ManagerExtensions.Country.DK: return "DK";
                case ManagerExtensions.Country.DM: return "DM";
                case ManagerExtensions.Country.DO: return "DO";
                case ManagerExtensions.Country.EC: return "EC";
                case ManagerExtensions.Country.SV: return "SV";
                case ManagerExtensions.Country.GQ: return "GQ";
                case ManagerExtensions.Country.ET: return "ET";
                case ManagerExtensions.Country.ER: return "ER";
                case ManagerExtensions.Country.EE: return "EE";
                case ManagerExtensions.Country.FO: return "FO";
                case ManagerExtensions.Country.FK: return "FK";
                case ManagerExtensions.Country.GS: return "GS";
                case ManagerExtensions.Country.FJ: return "FJ";
                case ManagerExtensions.Country.FI: return "FI";
                // Each literal in this switch is two uppercase ASCII letters, unlike some display
                // names such as the one for AX. These codes can go into file names, URLs and
                // headers without encoding.
                case ManagerExtensions.Country.AX: return "AX";
                case ManagerExtensions.Country.FR: return "FR";
                case ManagerExtensions.Country.GF: return "GF";
                case ManagerExtensions.Country.PF: return "PF";
                case ManagerExtensions.Country.TF: return "TF";
                case ManagerExtensions.Country.DJ: return "DJ";
                case ManagerExtensions.Country.GA: return "GA";
                case ManagerExtensions.Country.GE: return "GE";
                case ManagerExtensions.Country.GM: return "GM";
                case ManagerExtensions.Country.PS: return "PS";
                case ManagerExtensions.Country.DE: return "DE";
                case ManagerExtensions.Country.GH: return "GH";
                case ManagerExtensions.Country.GI: return "GI";
                case ManagerExtensions.Country.KI: return "KI";
                case ManagerExtensions.Country.GR: return "GR";
                case ManagerExtensions.Country.GL: return "GL";
                case ManagerExtensions.Country.GD: return "GD";
                case ManagerExtensions.Country.GP: return "GP";
                case ManagerExtensions.Country.GU: return "GU";
                case ManagerExtensions.Country.GT: return "GT";
                case ManagerExtensions.Country.GN: return "GN";
                case ManagerExtensions.Country.GY: return "GY";
                case ManagerExtensions.Country.HT: return "HT";
                case ManagerExtensions.Country.HM: return "HM";
                case ManagerExtensions.Country.VA: return "VA";
                case ManagerExtensions.Country.HN: return "HN";
                case ManagerExtensions.Country.HK: return "HK";
                case ManagerExtensions.Country.HU: return "HU";
                case ManagerExtensions.Country.IS: return "IS";
                case ManagerExtensions.Country.IN: return "IN";
                case ManagerExtensions.Country.ID: return "ID";
                case ManagerExtensions.Country.IR: return "IR";
                case ManagerExtensions.Country.IQ: return "IQ";
                case ManagerExtensions.Country.IE: return "IE";
                case ManagerExtensions.Country.IL: return "IL";
                case ManagerExtensions.Country.IT: return "IT";
                // CI returns "CI" without the accented letter and apostrophe of its display name.
                // That makes it usable as a key where only ASCII is accepted, such as a fixed
                // column or a wire format.
                case ManagerExtensions.Country.CI: return "CI";
                case ManagerExtensions.Country.JM: return "JM";
                case ManagerExtensions.Country.JP: return "JP";
                case ManagerExtensions.Country.KZ: return "KZ";
                case ManagerExtensions.Country.JO: return "JO";
                case ManagerExtensions.Country.KE: return "KE";
                case ManagerExtensions.Country.KP: return "KP";
                case ManagerExtensions.Country.KR: return "KR";
                case ManagerExtensions.Country.KW: return "KW";
                case ManagerExtensions.Country.KG: return "KG";
                case ManagerExtensions.Country.LA: return "LA";
                case ManagerExtensions.Country.LB: return "LB";
                case ManagerExtensions.Country.LS: return "LS";
                case ManagerExtensions.Country.LV: return "LV";
                case ManagerExtensions.Country.LR: return "LR";
                case ManagerExtensions.Country.LY: return "LY";
                case ManagerExtensions.Country.LI: return "LI";
                case ManagerExtensions.Country.LT: return "LT";
                case ManagerExtensions.Country.LU: return "LU";
                case ManagerExtensions.Country.MO: return "MO";
                case ManagerExtensions.Country.MG: return "MG";
                case ManagerExtensions.Country.MW: return "MW";
                case ManagerExtensions.Country.MY: return "MY";
                case ManagerExtensions.Country.MV: return "MV";
                case ManagerExtensions.Country.ML: return "ML";
                case ManagerExtensions.Country.MT: return "MT";
                case ManagerExtensions.Country.MQ: return "MQ";
                case ManagerExtensions.Country.MR: return "MR";
                case ManagerExtensions.Country.MU: return "MU";
                case ManagerExtensions.Country.MX: return "MX";
                case ManagerExtensions.Country.MC: return "MC";
                case ManagerExtensions.Country.MN: return "MN";
                case ManagerExtensions.Country.MD: return "MD";
                case ManagerExtensions.Country.ME: return "ME";
                case ManagerExtensions.Country.MS: return "MS";
                case ManagerExtensions.Country.MA: return "MA";
                case ManagerExtensions.Country.MZ: return "MZ";
                case ManagerExtensions.Country.OM: return "OM";
                case ManagerExtensions.Country.NA: return "NA";
                case ManagerExtensions.Country.NR: return "NR";
                case ManagerExtensions.Country.NP: return "NP";
                case ManagerExtensions.Country.NL: return "NL";
                // The returned strings are interned literals, so each call for the same member
                // returns the same instance. Only the default branch calls into ToString.
                case ManagerExtensions.Country.CW: return "CW";
                case ManagerExtensions.Country.AW: return "AW";
                case ManagerExtensions.Country.SX: return "SX";
                case ManagerExtensions.Country.BQ: return "BQ";
                case ManagerExtensions.Country.NC: return "NC";
                case ManagerExtensions.Country.VU: return "VU";
                case ManagerExtensions.Country.NZ: return "NZ";
                case ManagerExtensions.Country.NI: return "NI";
                case ManagerExtensions.Country.NE: return "NE";
                case ManagerExtensions.Country.NG: return "NG";
                case ManagerExtensions.Country.NU: return "NU";
                case ManagerExtensions.Country.NF: return "NF";
                case ManagerExtensions.Country.NO: return "NO";
                case ManagerExtensions.Country.MP: return "MP";
                case ManagerExtensions.Country.UM: return "UM";
                case ManagerExtensions.Country.FM: return "FM";
                case ManagerExtensions.Country.MH: return "MH";
                case ManagerExtensions.Country.PW: return "PW";
                case ManagerExtensions.Country.PK: return "PK";
                case ManagerExtensions.Country.PA: return "PA";
                case ManagerExtensions.Country.PG: return "PG";
                case ManagerExtensions.Country.PY: return "PY";
                case ManagerExtensions.Country.PE: return "PE";
                case ManagerExtensions.Country.PH: return "PH";
                case ManagerExtensions.Country.PN: return "PN";
                case ManagerExtensions.Country.PL: return "PL";
                case ManagerExtensions.Country.PT: return "PT";
                case ManagerExtensions.Country.GW: return "GW";
                case ManagerExtensions.Country.TL: return "TL";
                case ManagerExtensions.Country.PR: return "PR";
                case ManagerExtensions.Country.QA: return "QA";
                case ManagerExtensions.Country.RE: return "RE";
                case ManagerExtensions.Country.RO: return "RO";
                case ManagerExtensions.Country.RU: return "RU";
                case ManagerExtensions.Country.RW: return "RW";
                case ManagerExtensions.Country.BL: return "BL";
                // The output equals the member name. To make ToISO differ from the member name for
                // one value, change that single literal; ToDisplayName stays untouched because the
                // two switches are independent.
                case ManagerExtensions.Country.SH: return "SH";
                case ManagerExtensions.Country.KN: return "KN";
                case ManagerExtensions.Country.AI: return "AI";
                case ManagerExtensions.Country.LC: return "LC";
                case ManagerExtensions.Country.MF: return "MF";
                case ManagerExtensions.Country.PM: return "PM";
                case ManagerExtensions.Country.VC: return "VC";
                case ManagerExtensions.Country.SM: return "SM";
                case ManagerExtensions.Country.ST: return "ST";
                case ManagerExtensions.Country.SA: return "SA";
                case ManagerExtensions.Country.SN: return "SN";
                case ManagerExtensions.Country.RS: return "RS";
                case ManagerExtensions.Country.SC: return "SC";
                case ManagerExtensions.Country.SL: return "SL";
                case ManagerExtensions.Country.SG: return "SG";
                case ManagerExtensions.Country.SK: return "SK";
                case ManagerExtensions.Country.VN: return "VN";
                case ManagerExtensions.Country.SI: return "SI";
                case ManagerExtensions.Country.SO: return "SO";
                case ManagerExtensions.Country.ZA: return "ZA";
                case ManagerExtensions.Country.ZW: return "ZW";
                case ManagerExtensions.Country.ES: return "ES";
                case ManagerExtensions.Country.SS: return "SS";
                case ManagerExtensions.Country.SD: return "SD";
                case ManagerExtensions.Country.EH: return "EH";
                case ManagerExtensions.Country.SR: return "SR";
                case ManagerExtensions.Country.SJ: return "SJ";
                case ManagerExtensions.Country.SZ: return "SZ";
                case ManagerExtensions.Country.SE: return "SE";
                case ManagerExtensions.Country.CH: return "CH";
                case ManagerExtensions.Country.SY: return "SY";
                case ManagerExtensions.Country.TJ: return "TJ";
                case ManagerExtensions.Country.TH: return "TH";
                case ManagerExtensions.Country.TG: return "TG";
                case ManagerExtensions.Country.TK: return "TK";
                case ManagerExtensions.Country.TO: return "TO";
                case ManagerExtensions.Country.TT: return "TT";
                case ManagerExtensions.Country.AE: return "AE";
                case ManagerExtensions.Country.TN: return "TN";
                case ManagerExtensions.Country.TR: return "TR";
                case ManagerExtensions.Country.TM: return "TM";
                case ManagerExtensions.Country.TC: return "TC";
                case ManagerExtensions.Country.TV: return "TV";
                case ManagerExtensions.Country.UG: return "UG";
                case ManagerExtensions.Country.UA: return "UA";
                case ManagerExtensions.Country.MK: return "MK";
                case ManagerExtensions.Country.EG: return "EG";
                // GB returns "GB". The output is exactly two characters for each listed case, so
                // two-character fixed-width storage holds it. A value that reaches the default
                // branch may be longer, for example the digits of an undefined number.
                case ManagerExtensions.Country.GB: return "GB";
                case ManagerExtensions.Country.GG: return "GG";
                case ManagerExtensions.Country.JE: return "JE";
                case ManagerExtensions.Country.IM: return "IM";
                case ManagerExtensions.Country.TZ: return "TZ";
                case ManagerExtensions.Country.US: return "US";
                case ManagerExtensions.Country.VI: return "VI";
                case ManagerExtensions.Country.BF: return "BF";
                case ManagerExtensions.Country.UY: return "UY";
                case ManagerExtensions.Country.UZ: return "UZ";
                case ManagerExtensions.Country.VE: return "VE";
                case ManagerExtensions.Country.WF: return "WF";
                case ManagerExtensions.Country.WS: return "WS";
                case ManagerExtensions.Country.YE: return "YE";
                // This is the last explicit case. A Country member missing from this list falls to
                // the default below instead.
                case ManagerExtensions.Country.ZM: return "ZM";
                // This is the same fallback as in ToDisplayName: a member without a case gives its
                // name, and an undefined numeric value gives whatever Enum.ToString produces.
                // Callers get a string for any input. Because every listed case returns exactly
                // two letters, a longer result shows the value had no case above.
                default: return code.ToString();
            }
        }
    }
}
