-- The Lua entry: ZENVOVIO.GameManager runs this file, then calls GameManager.OnInitOK; the C# side
-- also calls the globals jsonEncode, jsonDecode, deepcopy and valueToString (CommonExtern).
local json = require("common.json")
local util = require("common.util")

jsonEncode = json.encode
jsonDecode = json.decode
deepcopy = util.deepcopy
valueToString = util.valueToString

GameManager = {}

-- Called once resources are loaded and Lua has started.
function GameManager.OnInitOK()
    GameManager.initOK = true
    print("GameManager.OnInitOK")
end

function GameManager.OnApplicationQuit()
end

function GameManager.OnDestroy()
end
