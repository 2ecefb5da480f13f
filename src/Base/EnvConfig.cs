/*
 * Holds one linear rule, k * develop + b, read from JSON along with a productivity value, and
 * tests or computes environment values against it.
 */
using System; 
using UnityEngine;
 

namespace Base
{ 
    public class EnvConfig
    {
        public EnvConfig()
        {

        }

        public void Load(JsonValue json)
        {
            k = json.Get("k").GetFloat();
            b = json.Get("b").GetInt();
            Productivity = json.Get("productivity").GetFloat();


        }

        public int ID { get; private set; }
 
        private float k;
        private int b;
        public float Productivity { get; private set; }
                
        public bool Equal(int  environment,int develop)
        {
            // True when k * develop + b is at most environment. Example: k 2, b 10 and develop 20
            // give 50, so environment 50 passes and 49 fails.
            int value = (develop * k + b).CompareTo(environment);
            return value == -1 || value == 0;
        }
 
        public int GetEnvValue(int develop)
        {
            // The result is rounded up: k 1.5, b 3 and develop 5 give 10.5, which returns 11.
            return Mathf.CeilToInt(develop * k + b);
        }
    }
}
