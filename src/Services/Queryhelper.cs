/*
 * Builds a URL from a base address and a dictionary of parameters, or sends the same pairs as a
 * form-encoded body. The constructor seeds the pair hh=jj, so with base "/api" and no other pair,
 * query is "/api?hh=jj". Add throws on a repeated key, hh included.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Web;

namespace raltebex.Client.Services
{
    public class QueryHelper
    {
        Dictionary<string, string> _dict;

        public QueryHelper()
        {
            _dict = new Dictionary<string, string>();
            _dict.Add("hh", "jj");
        }
        public QueryHelper Add(string param, string value)
        {
            _dict.Add(param, value);
            return this;
        }
        public void baseadresse(string qadresse) { _baseadresse = qadresse; }
        public string adressedebase { get { return  _baseadresse; } }

        string _baseadresse = ""; 

        public string query
        {
            get
            {
                bool premier = true;
                string res = _baseadresse;
                foreach (KeyValuePair<string, string> par in _dict)
                {
                    if (premier) { res += "?"; premier = false; }
                    else { res += "&"; }
                    // Only values are URL-encoded, a space becoming '+'; keys go in as they are.
                    res += par.Key + "=" + HttpUtility.UrlEncode( par.Value);
                }
                return res;
            }
        }
        public FormUrlEncodedContent formurlencodedcontent { get { return new FormUrlEncodedContent(_dict); } }

    }
}
