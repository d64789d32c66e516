/*
 * Runs the user and user-group functions end to end, each test in one Visitor session that calls
 * them in a fixed order, so every later step relies on the rows the earlier steps left. Record
 * arguments start with '|', so field 0 of the split is empty and the fields follow from index 1.
 * Each answer is a list of '|'-separated lines whose first field is a status, 0 where the call
 * succeeded. The counts asserted assume neither table holds other rows for these users when the
 * test begins.
 */
using System.Linq;
using Xunit;

namespace Tests {
    /// <summary>The users and user-group functions, called through the running site on its database.</summary>
    public class DatabaseTests {
        /// <summary>
        /// Row 0 is the status line, so Field(rows, 0, 0) is the status.
        /// </summary>
        private static string Field(string[] rows, int row, int column) {
            return rows[row].Split('|')[column];
        }

        [Fact]
        public void UsersAreAddedReadChangedAndDeleted() {
            using (var visitor = new Visitor()) {
                // An accepted insert answers the single line "0|". Bob's ninth field is 2 where
                // Ann's is 0, which later gives him another level answer.
                Assert.Equal(new[] { "0|" }, visitor.Call("insert_user", "|ann|ann@example.org|Ann Example|1 Main Street|7|account A|0|0|secret"));
                Assert.Equal(new[] { "0|" }, visitor.Call("insert_user", "|bob|bob@example.org|Bob Example|2 Main Street|8|account B|0|2|other"));
                // A second user named ann is refused with status 1.
                Assert.StartsWith("1|", visitor.Call("insert_user", "|ann|x|x|x|1|x|0|0|x")[0]);

                // The first line holds the count and then the ids, so "2" and three parts mean ann
                // and bob; the ids come from the database and are read here.
                string[] ids = visitor.Call("select_all_user_ids", "")[0].Split('|');
                Assert.Equal("2", ids[0]);
                Assert.Equal(3, ids.Length);
                string ann = ids[1], bob = ids[2];

                // Row 1 lists the record in another order than the insert: id, email, full name,
                // address, password, eighth field, name, fifth field, account.
                string[] record = visitor.Call("select_user_record", "|" + ann);
                Assert.Equal("0", Field(record, 0, 0));
                Assert.Equal(new[] { ann, "ann@example.org", "Ann Example", "1 Main Street", "secret", "0", "ann", "7", "account A" },
                             record[1].Split('|').Skip(1).Take(9));
                Assert.Equal("1", Field(visitor.Call("select_user_record", "|999"), 0, 0));

                // Ann gives 0 at level 0 and 3 at level 5; bob, with ninth field 2, gives 2; an
                // unknown id gives 1.
                Assert.Equal("0", Field(visitor.Call("select_user_active_other_level", ann, "0"), 0, 0));
                Assert.Equal("3", Field(visitor.Call("select_user_active_other_level", ann, "5"), 0, 0));
                Assert.Equal("2", Field(visitor.Call("select_user_active_other_level", bob, "0"), 0, 0));
                Assert.Equal("1", Field(visitor.Call("select_user_active_other_level", "999", "0"), 0, 0));

                // The stored password is needed: the call with guess is refused, and the read-back
                // of column 2 shows its email did not reach the record.
                Assert.Equal(new[] { "0|" }, visitor.Call("update_user", "|ann|new@example.org|Ann Example|1 Main Street|7|account A|0|0|secret"));
                Assert.StartsWith("1|", visitor.Call("update_user", "|ann|wrong@example.org|Ann Example|1 Main Street|7|account A|0|0|guess")[0]);
                Assert.Equal("new@example.org", Field(visitor.Call("select_user_record", "|" + ann), 1, 2));

                // No password is needed here; setting Ann's ninth field from 0 to 1 makes the
                // level check at 0 answer 4.
                Assert.Equal(new[] { "0|" }, visitor.Call("update_other_user", "|ann|new@example.org|Ann Example|1 Main Street|7|account A|0|1|"));
                Assert.Equal("4", Field(visitor.Call("select_user_active_other_level", ann, "0"), 0, 0));
                Assert.StartsWith("1|", visitor.Call("update_other_user", "|nobody|x|x|x|1|x|0|0|")[0]);

                // The reset empties the password column (5 of row 1), so secret no longer passes
                // update_user.
                Assert.Equal(new[] { "0|" }, visitor.Call("reset_other_user", "|ann||||||||"));
                Assert.Equal("", Field(visitor.Call("select_user_record", "|" + ann), 1, 5));
                Assert.StartsWith("1|", visitor.Call("update_user", "|ann|x|x|x|7|x|0|0|secret")[0]);

                // Deleting needs the user's password; afterwards the list holds a count of 1 and
                // ann's id.
                Assert.StartsWith("1|", visitor.Call("delete_user", "|bob||||||||guess")[0]);
                Assert.Equal(new[] { "0|" }, visitor.Call("delete_user", "|bob||||||||other"));
                Assert.Equal(new[] { "1|" + ann }, visitor.Call("select_all_user_ids", ""));
            }
        }

        [Fact]
        public void UserGroupsAreAddedReadChangedAndDeleted() {
            using (var visitor = new Visitor()) {
                // Fields from index 1 follow myData_USERGROUPS: name, description, level,
                // fkUserID, active flag, password.
                Assert.Equal(new[] { "0|" }, visitor.Call("insert_usergroup", "|admins|Administrators|9|5|0|gpw"));
                Assert.Equal(new[] { "0|" }, visitor.Call("insert_usergroup", "|editors|Editors|3|5|1|epw"));
                // The name admins is refused again even for fkUserID 6.
                Assert.StartsWith("1|", visitor.Call("insert_usergroup", "|admins|Again|1|6|0|x")[0]);
                // A level that is not a number ends on the error page, so the raw page is read
                // instead of status lines.
                Assert.Contains("To continue, please send the next", visitor.Get("/call.aspx?f=insert_usergroup&p=|other|Other|high|5|0|x"));

                // A group is found by name and fkUserID; user 6 gets status 1 for admins.
                string[] data = visitor.Call("select_usergroup_data", "admins", "5");
                Assert.Equal("0", Field(data, 0, 0));
                Assert.Equal(new[] { "admins", "Administrators", "9", "5" }, data[1].Split('|').Skip(1).Take(4));
                Assert.Equal("1", Field(visitor.Call("select_usergroup_data", "admins", "6"), 0, 0));

                string[] last = visitor.Call("select_all_usergroups", "5")[0].Split('|');
                Assert.Equal(new[] { "0", "editors", "Editors", "3", "5", "1" }, last.Take(6));
                Assert.Equal(new[] { "2|admins|editors" }, visitor.Call("select_all_usergroup_ids", "select_all_usergroup_ids", "5"));
                // A line of three separators comes first, then one line per group with name,
                // description and active flag.
                Assert.Equal(new[] { "|||", "|admins|Administrators|0", "|editors|Editors|1" }, visitor.Call("select_usergroup_names_docu", "5"));

                Assert.Equal(new[] { "0|" }, visitor.Call("update_usergroup", "|admins|Admins|8|5|0|gpw"));
                // The wrong password leaves description Admins and level 8 from the accepted
                // update in place.
                Assert.StartsWith("1|", visitor.Call("update_usergroup", "|admins|Hijacked|1|5|0|guess")[0]);
                Assert.Equal(new[] { "Admins", "8" }, visitor.Call("select_usergroup_data", "admins", "5")[1].Split('|').Skip(2).Take(2));

                Assert.StartsWith("1|", visitor.Call("delete_usergroup", "|editors|||||guess")[0]);
                Assert.Equal(new[] { "0|" }, visitor.Call("delete_usergroup", "|editors|||||epw"));
                Assert.Equal(new[] { "1|admins" }, visitor.Call("select_all_usergroup_ids", "select_all_usergroup_ids", "5"));
            }
        }
    }
}
