/*
 * Holds one agent's status, state, extension and queue values as public fields, with no logic.
 */
using System;

namespace EvsaNia.Messages {
    class AgentStatusBean {
        public int status;
        public String name;
        public int state;
        public String ext;
        public String easiioid;
        public String queue_id;
        public String queue_name;
    }
}
