/*
 * A plain field container that Log fills and PostFunction serializes with Newtonsoft.Json, which
 * writes the field names as JSON keys and drops null fields. The error-log and install reports
 * both use it, and each fills only part of the fields.
 */
using DalraNor.Common;

namespace DalraNor.Common {
    public class ReportData {

       public string app;
       public string project;
       public string url;
       public string path;
       public long? report_time;
       public string sdk_version;
       /// <summary>
       /// Typed as object so either payload shape can be attached; the serializer writes the fields
       /// of the actual object.
       /// </summary>
       public object runtime;
       public object data;
       public string status;

       public ReportData(){
            // app and project start as empty strings, so they are sent unless a builder sets them
            // to null.
            app = "";
            project = "";
       }
        public class RUNTIME {
            public string plat;   
            public string version;   
            public string hostname;   
            public string os;   
            public string manufacturer;   
            public string browser;   
            public string browser_version;   
            public string model;
        }

        public class REQUEST {
            public string id;   
            public string url;   
            public string method; 
            public string ua;
        }

        public class ATTRIBUTES {
            public string module;
            public object request;   
            public object stacktrace;   
            public string region_id;   
            public string biz_code;   
            public string endpoint;
        }

        public class STACKTRACE {
            public string file;   
            /// <summary>
            /// int fields are never null, so line and column are always sent, as 0 when unset.
            /// </summary>
            public int line;   
            public int column;   
            public string func;
        }

        public class DATA {
            public string level;   
            public string log_type;   
            public string env;   
            public long timestamp;   
            public string user_id;   
            public string device_id;   
            public int is_login;   
            public string message;   
            public int event_id;   
            public string @event;   
            public object attributes; 
            public long? page_time; 
            public string project_ver;   
            public int is_first_day;   
            public string session_id;   
            public string referrer;
        }
    }

}
