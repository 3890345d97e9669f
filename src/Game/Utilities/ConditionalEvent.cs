/*
 * Holds one configurable comparison and the UnityEvent to fire when it passes. The caller reads
 * Type to pick the matching Evaluate method and calls Dispatch when that method returns true.
 * comparisonValue is stored as text and converted to the value's type on each evaluation. type
 * itself appears only in the warnings, and every Evaluate method returns false for an operator it
 * does not support.
 */
using MimeDex.Extensions;
using UnityEngine;
using UnityEngine.Events;

namespace Game.Utilities {

    [ System.Serializable ]
    public class ConditionalEvent {

        [ SerializeField ]
        protected ConditionalTypes type;

        [ SerializeField ]
        protected ConditionalOperators operatorValue;

        [ SerializeField ]
        protected string comparisonValue;

        [ SerializeField ]
        protected UnityEvent eventDispatch;

        public ConditionalTypes Type {

            get {

                return type;
            }
        }

        /// <summary>
        /// Invokes the event unconditionally; checking the condition first is the caller's job.
        /// </summary>
        public void Dispatch () {

            eventDispatch.Invoke ();
        }

        /// <summary>
        /// Compares text; value must not be null for the Contains, StartsWith and EndsWith cases.
        /// </summary>
        public bool EvaluateString (string value) {

            switch ( operatorValue ) {

                case ( ConditionalOperators.Equal ) : {

                    return comparisonValue == value;
                }

                case ( ConditionalOperators.NotEqual ) : {

                    return comparisonValue != value;
                }

                // Direction matters here: IsContained tests whether the stored text contains the
                // value (stored "abc" with value "b" is true), while Contains tests the reverse.
                case ( ConditionalOperators.IsContained ) : {

                    return comparisonValue.Contains (value);
                }

                case ( ConditionalOperators.Contains ) : {

                    return value.Contains (comparisonValue);
                }

                case ( ConditionalOperators.StartsWith ) : {

                    return value.StartsWith (comparisonValue);
                }

                case ( ConditionalOperators.EndsWith ) : {

                    return value.EndsWith (comparisonValue);
                }

                // Greater, Less and the other ordering operators end up here for text.
                default : {

                    Debug.LogWarningFormat( "Type {0} does not support operator {1}", type, operatorValue );

                    return false;
                }
            }
        }

        public bool EvaluateBoolean (bool value) {

            // Only the exact lowercase text true counts as true, so "True" or "1" read as false.
            bool selfValue = comparisonValue == "true";

            switch ( operatorValue ) {

                case ( ConditionalOperators.Equal ) : {

                    return selfValue == value;
                }

                case ( ConditionalOperators.NotEqual ) : {

                    return selfValue != value;
                }

                default : {

                    Debug.LogWarningFormat( "Type {0} does not support operator {1}", type, operatorValue );

                    return false;
                }
            }
        }

        public bool EvaluateFloat (float value) {

            float selfValue = comparisonValue.ToFloat();

            switch ( operatorValue ) {

                case ( ConditionalOperators.Equal ) : {

                    return selfValue == value;
                }

                case ( ConditionalOperators.NotEqual ) : {

                    return selfValue != value;
                }

                // Operators read with the incoming value on the left, so stored "2.5" and value 3
                // make Greater true.
                case ( ConditionalOperators.Greater ) : {

                    return value > selfValue;
                }

                case ( ConditionalOperators.Less ) : {

                    return value < selfValue;
                }

                case ( ConditionalOperators.GreaterOrEqual ) : {

                    return value >= selfValue;
                }

                case ( ConditionalOperators.LessOrEqual ) : {

                    return value <= selfValue;
                }

                default : {

                    Debug.LogWarningFormat( "Type {0} does not support operator {1}", type, operatorValue );

                    return false;
                }
            }
        }

        /// <summary>
        /// The stored text becomes an int and is compared with a float value, so stored "3" against
        /// 3.5 makes Greater true and Equal false.
        /// </summary>
        public bool EvaluateInteger (float value) {

            int selfValue = comparisonValue.ToInteger ();

            switch ( operatorValue ) {

                case ( ConditionalOperators.Equal ) : {

                    return selfValue == value;
                }

                case ( ConditionalOperators.NotEqual ) : {

                    return selfValue != value;
                }

                case ( ConditionalOperators.Greater ) : {

                    return value > selfValue;
                }

                case ( ConditionalOperators.Less ) : {

                    return value < selfValue;
                }

                case ( ConditionalOperators.GreaterOrEqual ) : {

                    return value >= selfValue;
                }

                case ( ConditionalOperators.LessOrEqual ) : {

                    return value <= selfValue;
                }

                default : {

                    Debug.LogWarningFormat( "Type {0} does not support operator {1}", type, operatorValue );

                    return false;
                }
            }
        }
    }
}
