/*
 * Enables or disables behaviours according to the current input mode. Each entry pairs a behaviour
 * with a set of GameConfigurations flags, and the behaviour is enabled only when those flags
 * include the current mode's flag. The refresh runs in Awake and on every IControl.OnInputChanged,
 * and the handler is removed in OnDestroy.
 */
using UnityEngine;

namespace Game.Utilities {

    [ System.Serializable ]
    public class ComponentConfigurations {

        [ SerializeField ]
        protected GameConfigurations configurations;

        [ SerializeField ]
        protected Behaviour component;

        public GameConfigurations Configurations {

            get {

                return configurations;
            }
        }

        public Behaviour Component {
            get {

                return component;
            }
        }
    }

    public class ComponentVariants : MonoBehaviour {

        [ SerializeField ]
        protected ComponentConfigurations[] configurations;

        private GameConfigurations current {

            get {

                // Builds a flag set from the input mode: Mouse or Joypad.
                return ( IControl.Mode == IControl.Modes.Mouse ? GameConfigurations.Mouse : 0 ) | ( IControl.Mode == IControl.Modes.Joypad ? GameConfigurations.Joypad : 0 );
            }
        }

        private void Awake () {

            RefreshComponents ();

            IControl.OnInputChanged += RefreshComponents;
        }

        private void OnDestroy () {

            IControl.OnInputChanged -= RefreshComponents;
        }

        private void RefreshComponents () {

            foreach ( var data in configurations ) {

                // An entry flagged Mouse | Joypad stays enabled in both modes; any other mode
                // yields no flags and disables every entry.
                data.Component.enabled = (data.Configurations & current) != 0;
            }
        }
    }
}
