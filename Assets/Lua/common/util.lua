-- Table helpers the C# side calls as globals (LuaTable.DeepCopy, LuaTable.DumpToString).
local util = {}

-- A copy of t, nested tables included; a table met twice is copied once.
function util.deepcopy(t, seen)
    if type(t) ~= "table" then
        return t
    end
    seen = seen or {}
    if seen[t] then
        return seen[t]
    end
    local copy = {}
    seen[t] = copy
    for k, v in pairs(t) do
        copy[util.deepcopy(k, seen)] = util.deepcopy(v, seen)
    end
    return setmetatable(copy, getmetatable(t))
end

local function keyString(k)
    if type(k) == "string" and k:match("^[%a_][%w_]*$") then
        return k
    end
    return "[" .. (type(k) == "string" and string.format("%q", k) or tostring(k)) .. "]"
end

-- A readable dump of a value, tables in key order.
function util.valueToString(v, indent)
    indent = indent or ""
    if type(v) == "string" then
        return string.format("%q", v)
    end
    if type(v) ~= "table" then
        return tostring(v)
    end
    local keys = {}
    for k in pairs(v) do
        keys[#keys + 1] = k
    end
    table.sort(keys, function(a, b)
        if type(a) == type(b) and (type(a) == "number" or type(a) == "string") then
            return a < b
        end
        return type(a) < type(b)
    end)
    local inner = indent .. "  "
    local parts = {}
    for _, k in ipairs(keys) do
        parts[#parts + 1] = inner .. keyString(k) .. " = " .. util.valueToString(v[k], inner)
    end
    if #parts == 0 then
        return "{}"
    end
    return "{\n" .. table.concat(parts, ",\n") .. "\n" .. indent .. "}"
end

return util
