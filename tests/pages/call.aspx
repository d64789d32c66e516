<%@ Page Language="C#" %>
<%@ Import Namespace="System.Linq" %>
<script runat="server">
    // Test page, copied into the tested web root: stores v in the session under set, calls the
    // application's public function f with the p values ("|" splits a string[] argument) and writes
    // its result, then writes the session values named by s, one a line.
    void Page_Load(object sender, EventArgs e) {
        var app = (ASP.global_asax)ApplicationInstance;
        if (Request["set"] != null) {
            Session[Request["set"]] = Request["v"];
        }
        if (Request["f"] != null) {
            var method = typeof(ASP.global_asax).GetMethod(Request["f"]);
            string[] values = Request.QueryString.GetValues("p") ?? new string[0];
            object[] args = method.GetParameters()
                .Select((p, i) => p.ParameterType == typeof(string[]) ? (object)values[i].Split('|') : values[i]).ToArray();
            object result = method.Invoke(app, args);
            var table = result as string[,];
            if (table != null) {
                for (int row = 0; row < table.GetLength(0); row++) {
                    Response.Write(string.Join("|", Enumerable.Range(0, table.GetLength(1)).Select(c => table[row, c])) + "\n");
                }
            } else if (result is string[]) {
                Response.Write(string.Join("|", (string[])result) + "\n");
            } else if (result != null) {
                Response.Write(result + "\n");
            }
        }
        foreach (string key in Request.QueryString.GetValues("s") ?? new string[0]) {
            Response.Write(Session[key] + "\n");
        }
    }
</script>