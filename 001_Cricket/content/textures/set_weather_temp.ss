<spritesheet name="weather_temp">
	<sprite name="weather_temp">
		<texture name=".\textures\weather_temp.png">
			<transparent>255,0,255</transparent>
		</texture>
		<animation name="base"><frame><x>0</x><y>0</y><w>32</w><h>32</h></frame></animation>
	</sprite>
</spritesheet>
