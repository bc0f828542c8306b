/*
 * Lazy singleton with a private constructor and no state; the first read of Instance creates its
 * only object.
 */
using UnityEngine;


    public class Player 
    {
        private static Player _instance;
        public static Player Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Player();
                }
                return _instance;
            }
        }
        private Player()
        {
            
        }

    }
