/*
 * Provides Log, LogError and LogWarning with empty bodies, so calls through Custom.Debug do
 * nothing.
 */
using UnityEngine;

namespace Custom {
    public class Debug {
        public static void Log( object message ) {
        }

        public static void LogError( object message ) {
        }

        public static void LogWarning( object message ) {
        }
    }
}
