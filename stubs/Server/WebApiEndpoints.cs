// Stand-in for the game's web API: one handler per URL of ZalvoLia.Constants that the game calls,
// each reading the form fields its caller sends and answering the class its caller parses.
// A failure answers {"status":1,"Error":...} ("1" as a string where the caller parses a Reply).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text.Json.Nodes;

namespace Server
{
    public partial class WebApiServer
    {
        static readonly object Ok = new { status = 0, Error = "" };

        Dictionary<string, Func<NameValueCollection, object>> Endpoints()
        {
            return new Dictionary<string, Func<NameValueCollection, object>>
            {
                // accounts
                ["User/Register"] = f =>
                {
                    if (string.IsNullOrEmpty(f["email"]) || string.IsNullOrEmpty(f["password"]))
                    {
                        return new { status = "Email and password are required" };
                    }
                    if (ByEmail(f["email"]) != null)
                    {
                        return new { status = "This email is already registered" };
                    }
                    User u = NewUser(f["username"], f["email"], "");
                    u.password = f["password"];
                    return Login(u);
                },
                ["User/LoginWithEmail"] = f =>
                {
                    User u = ByEmail(f["email"]);
                    return u?.password != null && u.password == f["password"] ? Login(u) : new { status = "1" };
                },
                ["User/ForgetPassword"] = f =>
                {
                    User u = ByEmail(f["email"]) ?? throw new Fail("Unknown email");
                    PasswordResets.Add(u.sebar_user_email);
                    return Ok;
                },
                ["User/LoginWithFacebook"] = f => Social(f, "facebookid", u => u.sebar_user_facebook_id, (u, id) => u.sebar_user_facebook_id = id),
                ["User/LoginWithGooglePlus"] = f => Social(f, "googleplusid", u => u.sebar_user_google_id, (u, id) => u.sebar_user_google_id = id),
                ["User/LoginWithGamecenter"] = f => Social(f, "gamecenterid", u => u.gamecenter_id, (u, id) => u.gamecenter_id = id),
                ["User/ReturnUserData"] = f => Reply(Me(f)),
                ["User/ValidateToken"] = f =>
                {
                    Me(f);
                    return Ok;
                },
                ["User/UpdateUserData"] = f =>
                {
                    Me(f).fcm_token = f["fcmtoken"];
                    return Ok;
                },
                ["Play/SendInvitation"] = f =>
                {
                    GameInvitations.Add(new GameInvitation { user_id = Me(f).sebar_user_id, email = f["email"], room = f["room"] });
                    return Ok;
                },
                ["User/LinkAccount"] = f =>
                {
                    User u = Me(f);
                    if (Users.Any(x => x != u && x.sebar_user_facebook_id != "" && x.sebar_user_facebook_id == f["facebookid"]))
                    {
                        throw new Fail("This Facebook account is linked to another user");
                    }
                    u.sebar_user_facebook_id = f["facebookid"] ?? "";
                    u.sebar_user_name = string.IsNullOrEmpty(f["username"]) ? u.sebar_user_name : f["username"];
                    return Ok;
                },
                ["User/GetListOfUsers"] = f =>
                {
                    string[] emails = (f["usersemail"] ?? "").Split(',').Select(e => e.Trim().Trim('\'')).ToArray();
                    return new { status = 0, users = Users.Where(u => u.sebar_user_email != "" && emails.Contains(u.sebar_user_email, StringComparer.OrdinalIgnoreCase)) };
                },
                ["User/SearchUser"] = f => Members(Users.Where(u => u.sebar_user_name.Contains(f["name"] ?? "", StringComparison.OrdinalIgnoreCase))),
                ["User/SearchUserByID"] = f => Members(Users.Where(u => u.sebar_user_id == Int(f, "id"))),

                // play and store
                ["User/PlayWithComputer"] = f => Play(f, "computer", 1),
                ["Teams/PlayWithPerson"] = f => Play(f, "person", 5),
                ["User/UseSuperpower"] = f =>
                {
                    Superpower s = Power(Me(f), f);
                    if (s.SuperpowerCount <= 0)
                    {
                        throw new Fail("No " + s.SuperpowerName + " left");
                    }
                    s.SuperpowerCount--;
                    return Ok;
                },
                ["User/BuySuperpower"] = f =>
                {
                    User u = Me(f);
                    Superpower s = Power(u, f);
                    Pay(u, s.SuperpowerPrice * Count(f));
                    s.SuperpowerCount += Count(f);
                    return Ok;
                },
                ["User/BuyLife"] = f =>
                {
                    Pay(Me(f), Data.life_price * Count(f));
                    return Ok;
                },
                ["Store/BuyItem"] = f =>
                {
                    Me(f).sebar_user_coins += Math.Max(0, Int(f, "coins"));
                    return Ok;
                },
                ["User/CollectPrizePackage"] = f =>
                {
                    User u = Me(f);
                    Achievement a = u.achievements.FirstOrDefault(x => x.achievement_id == Int(f, "achievementid"));
                    if (a == null || a.percentage < 100 || a.completed != 0)
                    {
                        throw new Fail("No prize to collect");
                    }
                    a.completed = 1;
                    Prize p = Data.prizes.FirstOrDefault(x => x.prizes_package_id == a.prizes_package_id) ?? new Prize();
                    u.sebar_user_coins += p.coins;
                    return new { status = 0, user_data = u, p.life };
                },
                ["News/GetNews"] = f => new { news = Data.news },
                ["Teams/TopPlayers"] = f => new
                {
                    status = 0,
                    top_players = Users.OrderByDescending(u => u.sebar_user_ex_points).Take(Math.Max(0, Int(f, "limit")))
                        .Select(u => new { u.sebar_user_name, u.sebar_user_ex_points })
                },

                // teams
                ["Teams/CreateTeam"] = f =>
                {
                    User u = Me(f);
                    string name = (f["teamname"] ?? "").Trim();
                    if (u.user_team != 0 || name == "" || Teams.Any(t => t.team_name == name))
                    {
                        throw new Fail(u.user_team != 0 ? "Already in a team" : "Team name missing or taken");
                    }
                    Team team = new Team { team_id = ++lastTeam, team_creator = u.sebar_user_id, team_name = name, team_status = f["status"] == "Closed" ? "Closed" : "Open" };
                    team.team_room = "TeamRoom" + team.team_id;
                    Teams.Add(team);
                    u.user_team = team.team_id;
                    return Ok;
                },
                ["Teams/GetTeam"] = f => new { status = 0, team = Details(TeamOf(Int(f, "teamid"))) },
                ["Teams/GetAllTeams"] = f => AllTeams(Teams),
                ["Teams/SearchTeams"] = f => AllTeams(Teams.Where(t => t.team_name.Contains(f["teamname"] ?? "", StringComparison.OrdinalIgnoreCase))),
                ["Teams/SearchTeamsByID"] = f => AllTeams(Teams.Where(t => t.team_id == Int(f, "teamid"))),
                ["Teams/GetTeamMembers"] = f => Members(MembersOf(TeamOf(Int(f, "teamid")).team_id)),
                ["Teams/JoiningTeam"] = f =>
                {
                    Team team = TeamOf(Int(f, "teamid"));
                    if (team.team_status == "Closed")
                    {
                        throw new Fail("This team takes members by invitation only");
                    }
                    Join(Me(f), team);
                    return Ok;
                },
                ["Teams/LeaveTeam"] = f =>
                {
                    User u = Me(f);
                    if (TeamOf(u.user_team).team_creator == u.sebar_user_id)
                    {
                        throw new Fail("The creator deletes the team instead");
                    }
                    u.user_team = 0;
                    return Ok;
                },
                ["Teams/DeleteMember"] = f =>
                {
                    Team team = Owned(f);
                    User m = Users.Find(x => x.sebar_user_id == Int(f, "userid") && x.user_team == team.team_id && x.sebar_user_id != team.team_creator)
                        ?? throw new Fail("Not a member of your team");
                    m.user_team = 0;
                    return Ok;
                },
                ["Teams/DeleteTeam"] = f =>
                {
                    Team team = Owned(f);
                    foreach (User m in MembersOf(team.team_id).ToList())
                    {
                        m.user_team = 0;
                    }
                    foreach (Contest c in Contests.Where(c => Involves(c, team.team_id) && c.team_constant_status != "Rejected"))
                    {
                        c.team_constant_status = c.team_constant_status == "Pending" ? "Rejected" : "Ended";
                    }
                    Invitations.RemoveAll(i => i.team_id == team.team_id);
                    Teams.Remove(team);
                    return Ok;
                },
                ["Teams/InviteMember"] = f =>
                {
                    Team team = TeamOf(Me(f).user_team);
                    User m = Users.Find(x => x.sebar_user_id == Int(f, "userid")) ?? throw new Fail("No such user");
                    if (m.user_team != 0)
                    {
                        throw new Fail("Already in a team");
                    }
                    if (!Invitations.Any(i => i.team_id == team.team_id && i.user_id == m.sebar_user_id && i.status == "Pending"))
                    {
                        Invitations.Add(new Invitation { team_id = team.team_id, user_id = m.sebar_user_id, status = "Pending" });
                    }
                    return Ok;
                },
                ["User/GetListOfInvitation"] = f =>
                {
                    User u = Me(f);
                    return new
                    {
                        status = 0,
                        ListOfInvitation = Invitations.Where(i => i.user_id == u.sebar_user_id && i.status == "Pending").Select(i => new
                        {
                            i.team_id, i.status, TeamName = TeamOf(i.team_id).team_name,
                            TeamMembers = MembersOf(i.team_id).Count(), TeamRank = TeamRank(i.team_id)
                        })
                    };
                },
                ["Teams/AcceptOrRejectInvitation"] = f =>
                {
                    User u = Me(f);
                    Invitation i = Invitations.Find(x => x.user_id == u.sebar_user_id && x.team_id == Int(f, "teamid") && x.status == "Pending")
                        ?? throw new Fail("No such invitation");
                    if (f["status"] == "Accepted")
                    {
                        Join(u, TeamOf(i.team_id));
                    }
                    i.status = f["status"] == "Accepted" ? "Accepted" : "Rejected";
                    return Ok;
                },

                // contests between two teams
                ["Teams/InviteTeamToContest"] = f =>
                {
                    Team mine = Owned(f), other = TeamOf(Int(f, "teamid"));
                    if (other == mine)
                    {
                        throw new Fail("A team cannot challenge itself");
                    }
                    Contests.Add(new Contest
                    {
                        team_constant_id = ++lastContest, team1_id = mine.team_id, team2_id = other.team_id,
                        first_team_name = mine.team_name, second_team_name = other.team_name,
                        first_team_creator = mine.team_creator, second_team_creator = other.team_creator,
                        team_constant_duration = f["duration"] ?? "", team_constant_status = "Pending", created_at = Now()
                    });
                    return Ok;
                },
                ["Teams/ListOfInvitationContest"] = f =>
                {
                    User u = Me(f);
                    return new
                    {
                        status = 0,
                        ListOfInvitation = Contests.Where(c => c.team2_id == u.user_team && c.team_constant_status == "Pending").Select(c => new
                        {
                            c.team1_id, c.team2_id, c.team_constant_id, status = c.team_constant_status, c.team_constant_status,
                            TeamName = c.first_team_name, TeamMembers = MembersOf(c.team1_id).Count(), TeamRank = TeamRank(c.team1_id),
                            team_constant_duration = Days(c)
                        })
                    };
                },
                ["Teams/AcceptOrRejectTeamContestInvitation"] = f =>
                {
                    Team team = Owned(f);
                    Contest c = Contests.Find(x => x.team_constant_id == Int(f, "team_constant_id") && x.team2_id == team.team_id && x.team_constant_status == "Pending")
                        ?? throw new Fail("No such invitation");
                    c.team_constant_status = f["status"] == "Accepted" ? "Running" : "Rejected";
                    if (c.team_constant_status == "Running")
                    {
                        c.start_contest = Now();
                        c.end_contest = Now(Days(c));
                        c.total_rounds_no = c.remaining_rounds_no = Math.Min(MembersOf(c.team1_id).Count(), MembersOf(c.team2_id).Count());
                    }
                    return Ok;
                },
                ["Teams/TeamContest"] = f =>
                {
                    User u = Me(f);
                    Contest c = Contests.LastOrDefault(x => Involves(x, u.user_team) && (x.team_constant_status == "Running" || x.team_constant_status == "Ended"))
                        ?? throw new Fail("No contest");
                    if (c.team_constant_status == "Running" && string.CompareOrdinal(Now(), c.end_contest) > 0)
                    {
                        c.team_constant_status = "Ended";
                    }
                    return new { status = 0, contest_data = c, contest_rounds = Rounds.Where(r => r.team_constant_id == c.team_constant_id) };
                },
                ["Teams/PlayChallengeRound"] = f =>
                {
                    User u = Me(f);
                    User other = Users.Find(x => x.sebar_user_id == Int(f, "seconduser")) ?? throw new Fail("No such player");
                    Contest c = Contests.Find(x => x.team_constant_id == Int(f, "contestid") && x.team_constant_status == "Running")
                        ?? throw new Fail("No running contest");
                    // Both players ask for the round; the second gets the one the first opened.
                    ContestRound r = Rounds.Find(x => x.team_constant_id == c.team_constant_id && x.single_constant_status == "running"
                        && new[] { u.sebar_user_id, other.sebar_user_id }.Contains(x.single_constant_player1_id)
                        && new[] { u.sebar_user_id, other.sebar_user_id }.Contains(x.single_constant_player2_id));
                    if (r == null)
                    {
                        r = new ContestRound
                        {
                            single_constant_id = ++lastRound, team_constant_id = c.team_constant_id, single_constant_status = "running",
                            single_constant_player1_id = u.sebar_user_id, player1_name = u.sebar_user_name,
                            single_constant_player2_id = other.sebar_user_id, player2_name = other.sebar_user_name,
                            created_at = Now(), updated_at = Now()
                        };
                        Rounds.Add(r);
                    }
                    return new { roundid = r.single_constant_id, status = 0 };
                },
                ["Teams/AddRoundScore"] = f =>
                {
                    Me(f);
                    int winner = Int(f, "winnerid");
                    ContestRound r = Rounds.Find(x => x.single_constant_id == Int(f, "roundid") && x.team_constant_id == Int(f, "contestid"))
                        ?? throw new Fail("No such round");
                    if (winner != 0 && winner != r.single_constant_player1_id && winner != r.single_constant_player2_id)
                    {
                        throw new Fail("The winner did not play this round");
                    }
                    if (r.single_constant_status == "ended")
                    {
                        return Ok; // a draw is reported by both players
                    }
                    Contest c = Contests.Find(x => x.team_constant_id == r.team_constant_id);
                    r.single_constant_status = "ended";
                    r.player_id_winner = winner;
                    r.updated_at = Now();
                    int team = Users.Find(x => x.sebar_user_id == winner)?.user_team ?? 0;
                    c.team1_score += team == c.team1_id ? 1 : 0;
                    c.team2_score += team == c.team2_id ? 1 : 0;
                    if (--c.remaining_rounds_no <= 0)
                    {
                        c.team_constant_status = "Ended";
                    }
                    return Ok;
                },
                ["Teams/LeaveContest"] = f =>
                {
                    Team team = Owned(f);
                    Contest c = Contests.Find(x => x.team_constant_id == Int(f, "contestid") && Involves(x, team.team_id) && x.team_constant_status == "Running")
                        ?? throw new Fail("No running contest");
                    c.team_constant_status = "Ended";
                    return Ok;
                },
            };
        }

        User Me(NameValueCollection f)
        {
            string token = f["token"];
            return Users.Find(u => !string.IsNullOrEmpty(token) && u.token == token) ?? throw new Fail("Invalid token");
        }

        User ByEmail(string email)
        {
            return string.IsNullOrEmpty(email) ? null : Users.Find(u => string.Equals(u.sebar_user_email, email, StringComparison.OrdinalIgnoreCase));
        }

        User NewUser(string name, string email, string picture)
        {
            User u = new User
            {
                sebar_user_id = ++lastUser, sebar_user_name = name ?? "", sebar_user_email = email ?? "", sebar_user_profile_pic = picture ?? "",
                sebar_user_coins = Data.start_coins, achievements = Clone(Data.achievements), superpower = Clone(Data.superpowers)
            };
            Users.Add(u);
            return u;
        }

        // Finds the user by the platform's id, else by email (linking the id), else signs a new one up.
        object Social(NameValueCollection f, string field, Func<User, string> get, Action<User, string> set)
        {
            string id = f[field];
            if (string.IsNullOrEmpty(id))
            {
                throw new Fail(field + " is required");
            }
            User u = Users.Find(x => get(x) == id) ?? ByEmail(f["email"]) ?? NewUser(f["username"], f["email"], f["pictureurl"]);
            set(u, id);
            return Login(u);
        }

        object Login(User u)
        {
            u.token = Guid.NewGuid().ToString("N");
            return Reply(u);
        }

        static object Reply(User u)
        {
            return new { status = "0", u.token, user_data = u };
        }

        object Play(NameValueCollection f, string against, int experience)
        {
            User u = Me(f);
            Results.Add(new GameResult { user_id = u.sebar_user_id, against = against, condition = f["condition"], achievements = f["achievements"] });
            if (f["condition"] == "Win")
            {
                u.sebar_user_ex_points += experience;
            }
            JsonArray sent = string.IsNullOrEmpty(f["achievements"]) ? null : JsonNode.Parse(f["achievements"])?["Achievements"]?.AsArray();
            foreach (JsonNode item in sent ?? new JsonArray())
            {
                Achievement a = u.achievements.FirstOrDefault(x => x.achievement_id == (int)item["AchievementId"]);
                if (a != null && a.completed == 0)
                {
                    a.progress = Math.Clamp((int)item["progress"], 0, a.achievement_points);
                    a.percentage = a.progress * 100f / a.achievement_points;
                }
            }
            return Reply(u);
        }

        static Superpower Power(User u, NameValueCollection f)
        {
            return u.superpower.FirstOrDefault(s => s.SuperpowerId == Int(f, "superpowerid")) ?? throw new Fail("No such superpower");
        }

        static int Count(NameValueCollection f)
        {
            return Math.Max(1, Int(f, "count"));
        }

        static void Pay(User u, long price)
        {
            if (u.sebar_user_coins < price)
            {
                throw new Fail("Not enough coins");
            }
            u.sebar_user_coins -= price;
        }

        Team TeamOf(int id)
        {
            return Teams.Find(t => t.team_id == id) ?? throw new Fail("No such team");
        }

        // The team of the signed-in user, who must be its creator.
        Team Owned(NameValueCollection f)
        {
            User u = Me(f);
            return Teams.Find(t => t.team_id == u.user_team && t.team_creator == u.sebar_user_id) ?? throw new Fail("Only the team's creator may do this");
        }

        IEnumerable<User> MembersOf(int team)
        {
            return Users.Where(u => u.user_team == team);
        }

        void Join(User u, Team team)
        {
            if (u.user_team != 0 || MembersOf(team.team_id).Count() >= Data.team_max_members)
            {
                throw new Fail(u.user_team != 0 ? "Already in a team" : "The team is full");
            }
            u.user_team = team.team_id;
        }

        int TeamRank(int team)
        {
            return Math.Min(5, Rank(MembersOf(team).Sum(u => u.sebar_user_ex_points)));
        }

        object Details(Team t)
        {
            return new
            {
                t.team_id, t.team_creator, t.team_name, t.team_status, t.team_room,
                TeamCreator = Users.Find(u => u.sebar_user_id == t.team_creator)?.sebar_user_name,
                team_members = MembersOf(t.team_id).Count(), total_number_members = Data.team_max_members,
                team_rank_id = TeamRank(t.team_id), team_ex_points = MembersOf(t.team_id).Sum(u => u.sebar_user_ex_points)
            };
        }

        object AllTeams(IEnumerable<Team> teams)
        {
            return new { status = 0, teams = teams.Select(Details) };
        }

        static object Members(IEnumerable<User> users)
        {
            return new { status = 0, Members = users };
        }

        static bool Involves(Contest c, int team)
        {
            return c.team1_id == team || c.team2_id == team;
        }

        // The days asked for ("3 days"); the game asks for "0 days" and tells players a contest
        // lasts 5, so 5 when none.
        static int Days(Contest c)
        {
            int.TryParse(new string(c.team_constant_duration.TakeWhile(char.IsDigit).ToArray()), out int days);
            return days > 0 ? days : 5;
        }
    }
}
